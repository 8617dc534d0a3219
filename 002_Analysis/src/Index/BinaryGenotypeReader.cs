using System;
using System.IO;
using Analysis;
using App.Strings;
using Genealogy;

namespace Index
{
	/// <summary>
	/// Reads genotype calls packed two bits each, four to a byte, from a binary file.
	/// </summary>
	public class BinaryGenotypeReader : IRecordInfo
	{
		private string dataPath;
		private string indexPath;
		private string namePath;
		private RecordIndex recordIndex;
		private NameIndex nameIndex;
		private Status[][] byteTable;
		private int bytesPerRecord;
		private byte[] data;
		private const byte MagicByte1 = 108;
		private const byte MagicByte2 = 27;
		private const int HeaderLength = 3;
		public readonly bool isSnpMajor;
		private int remainder;

		public string DataPath()
		{
			return dataPath;
		}

		public void DataPath(string value)
		{
			dataPath = value;
		}

		public string IndexPath()
		{
			return indexPath;
		}

		public void IndexPath(string value)
		{
			indexPath = value;
		}

		public string NamePath()
		{
			return namePath;
		}

		public void NamePath(string value)
		{
			namePath = value;
		}

		public int RecordCount()
		{
			return Source().Count;
		}

		public RecordIndex Source()
		{
			return recordIndex;
		}

		public void RecordIndex(RecordIndex value)
		{
			recordIndex = value;
		}

		public NameIndex Destination()
		{
			return nameIndex;
		}

		public void NameIndex(NameIndex value)
		{
			nameIndex = value;
		}

		string IRecordInfo.DataPath { get => DataPath(); set => DataPath(value); }
		string IRecordInfo.IndexPath { get => IndexPath(); set => IndexPath(value); }
		string IRecordInfo.NamePath { get => NamePath(); set => NamePath(value); }
		int IRecordInfo.RecordCount => RecordCount();
		RecordIndex IRecordInfo.Source { get => Source(); set => RecordIndex(value); }
		NameIndex IRecordInfo.Destination { get => Destination(); set => NameIndex(value); }

		private GenotypeCache cache = new GenotypeCache();

		/// <summary>
		/// The base path gets three suffixes, and all three files must exist. The header is 3
		/// bytes: two fixed check bytes, then a mode byte. Only mode 1 passes, so isSnpMajor is
		/// always true.
		/// </summary>
		public BinaryGenotypeReader(string basePath)
		{
			this.NamePath(basePath + StringTable.GetString297());
			this.IndexPath(basePath + StringTable.GetString296());
			this.DataPath(basePath + StringTable.GetString298());
			int partial;
			byte second, mode;
			foreach (string path in new string[] { this.NamePath(), this.IndexPath(), this.DataPath() })
			{
				if (!File.Exists(path))
				{
					throw new FileNotFoundException(path);
				}
			}
			this.RecordIndex(new RecordIndex(this.NamePath()));
			this.NameIndex(new NameIndex(this.IndexPath()));
			BuildByteTable();
			// Calls are packed four to a byte, with the last byte partly used. For example, 10
			// calls give 2 full bytes plus 1, so 3 bytes per block and a remainder of 2.
			remainder = this.RecordCount() % 4;
			partial = remainder > 0 ? 1 : 0;
			bytesPerRecord = this.RecordCount() / 4 + partial;
			data = File.ReadAllBytes(this.DataPath());
			if (data.Length < HeaderLength)
			{
				throw new Exception(StringTable.GetString2010() + this.DataPath());
			}
			byte first = data[0];
			second = data[1];
			if (first != MagicByte1 || second != MagicByte2)
			{
				throw new Exception(StringTable.GetString2010() + this.DataPath());
			}
			mode = data[2];
			if (mode > 1)
			{
				throw new FormatException(StringTable.GetString2011());
			}
			if (mode != 1)
			{
				throw new NotImplementedException(StringTable.GetString2012());
			}
			isSnpMajor = mode != 0;
		}

		/// <summary>
		/// Results are cached by name. An unknown name returns null and is not cached.
		/// </summary>
		public unsafe Sequence Find(string name)
		{
			Sequence sequence;
			if (cache.TryGetGenotype(name, out sequence))
			{
				return sequence;
			}
			int? index = Destination().IndexOf(name);
			if (index.HasValue)
			{
				int position = index.Value;
				IndexRecord record = Destination().Records[position];
				// The block starts at 3 + bytesPerRecord × offset, computed in long to avoid
				// overflow. For example, 3 bytes per block at offset 5 starts at byte 18. The
				// range is checked before any pointer read.
				long start64 = HeaderLength + (long)bytesPerRecord * (long)record.Offset;
				if (record.Offset < 0 || start64 + bytesPerRecord > data.Length)
				{
					throw new Exception(StringTable.GetString2010() + this.DataPath());
				}
				int offset = (int)start64;
				Status[] calls = new Status[this.RecordCount()];
				int filled = 0;
				fixed (byte* start = data)
				{
					byte* current = start + offset;
					int fullBytes = bytesPerRecord;
					if (remainder > 0)
					{
						fullBytes--;
					}
					for (int i = 0; i < fullBytes; i++)
					{
						byte value = *current;
						Array.Copy(byteTable[value], 0, calls, filled, 4);
						filled += 4;
						current++;
					}
					// Only the first remainder calls of the last byte are copied, and its unused
					// high bits are ignored.
					if (remainder > 0)
					{
						byte last = *current;
						Array.Copy(byteTable[last], 0, calls, filled, remainder);
					}
				}
				sequence = new Sequence(record, calls);
				cache.SetGenotype(name, sequence);
				return sequence;
			}
			return null;
		}

		public void Reset()
		{
		}

		/// <summary>
		/// Precomputes four calls for each byte value, lowest two bits first. For example,
		/// 0b11100100 gives 0, 1, 2, 3.
		/// </summary>
		private void BuildByteTable()
		{
			byteTable = new Status[256][];
			for (int i = 0; i < byteTable.Length; i++)
			{
				int bits = i;
				Status[] calls = new Status[4];
				for (int j = 0; j < 4; j++)
				{
					byte value = (byte)(bits & 3);
					calls[j] = (Status)value;
					bits >>= 2;
				}
				byteTable[i] = calls;
			}
		}
	}
}
