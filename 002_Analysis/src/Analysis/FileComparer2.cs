/*
 * Loads keyed record files through Loader, selects, compares or reshapes the records, and writes
 * the results with ExportWriter or as plain text. Each public export method checks that its input
 * exists, reports the detected format, record count and requested output format through Notify,
 * and runs a private selector that builds a new RecordSet keyed like its input. It then overwrites
 * Header and Format from the requested ImportFormat before writing. The selectors put the loaded
 * Record objects into their results rather than copies, and CompareRecords and MarkDifferences
 * rewrite Genotype in place, so a loaded set is changed by those calls. The only state kept across
 * calls is MessageCallback. Schema maps formats to header labels, and ComparisonTally holds four
 * counters.
 */
using App.Strings;
using App.Utilities;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Analysis
{
	public class FileComparer2
	{
		/// <summary>
		/// Signature for receivers of progress lines; an empty string is sent at the start of each
		/// export as a separator.
		/// </summary>
		public delegate void MessageHandler(string message);

		/// <summary>
		/// Public field holding at most one delegate chain; when it is null, Notify drops every
		/// message, so exports run silently.
		/// </summary>
		public FileComparer2.MessageHandler MessageCallback;

		/// <summary>
		/// Every progress line in this class passes through here, so a receiver set on
		/// MessageCallback sees all of them in call order.
		/// </summary>
		private void Notify(string message)
		{
			if (MessageCallback != null)
			{
				MessageCallback!.Invoke(message);
			}
		}

		/// <summary>
		/// Concatenates, in order, the distinct elements found in both lists, those only in left,
		/// and those only in right. Each distinct element appears exactly once. For example, left
		/// [1,2,2,3] and right [3,4] give [3,1,2,4].
		/// </summary>
		public static List<T> SymmetricDifference<T>(List<T> left, List<T> right)
		{
			IEnumerable<T> enumerable = Enumerable.Intersect(left, right);
			IEnumerable<T> first = Enumerable.Except(left, right);
			IEnumerable<T> second = Enumerable.Except(right, left);
			return Enumerable.ToList(Enumerable.Concat(Enumerable.Concat(enumerable, first), second));
		}

		/// <summary>
		/// Returns every key of either dictionary exactly once: first the left pairs whose key is
		/// also in right (the left value wins), then the left-only pairs, then the right-only
		/// pairs. Because keys are unique within each dictionary, the three groups cannot overlap.
		/// </summary>
		public static List<KeyValuePair<TKey, TValue>> DictionaryDifference<TKey, TValue>(Dictionary<TKey, TValue> left, Dictionary<TKey, TValue> right)
		{
			IEnumerable<KeyValuePair<TKey, TValue>> enumerable = Enumerable.Where(left, (KeyValuePair<TKey, TValue> pair) => right.ContainsKey(pair.Key));
			IEnumerable<KeyValuePair<TKey, TValue>> first = Enumerable.Where(left, (KeyValuePair<TKey, TValue> pair) => !right.ContainsKey(pair.Key));
			IEnumerable<KeyValuePair<TKey, TValue>> second = Enumerable.Where(right, (KeyValuePair<TKey, TValue> pair) => !left.ContainsKey(pair.Key));
			return Enumerable.ToList(Enumerable.Concat(Enumerable.Concat(enumerable, first), second));
		}

		/// <summary>
		/// Returns without any message when inputPath does not exist. With allColumns, it either
		/// writes one file per column number 1 through 26, or a single file at outputPath holding
		/// all of them. Without allColumns, it writes only the given column, and still to a
		/// suffixed path rather than to outputPath itself.
		/// </summary>
		public void ExportDiffReport(string inputPath, string outputPath, bool allColumns, Column column, ImportFormat format, Dictionary<string, string> keyFilter, bool separateFiles, bool loadOption = true)
		{
			if (File.Exists(inputPath))
			{
				Notify(string.Empty);
				if (allColumns)
				{
					Notify(StringTable.GetAllColumnsMessage());
				}
				else
				{
					Notify(StringTable.GetColumnMessage() + NameRules.ToText((int)column));
				}
				Loader loader = new Loader();
				// keyFilter is passed both to the loader and again to FilterByColumns below, so
				// the key restriction is applied at load time and during filtering.
				RecordSet records = loader.Load(inputPath, RawDataFormat.Autodetect, loadOption, keyFilter);
				Notify(string.Format(Culture.Formatting, StringTable.GetFileFormatLine(), NameRules.ToText(records.Format)));
				Notify(string.Format(Culture.Formatting, StringTable.GetRecordCountLine(), records.Entries.Keys.Count));
				Notify(string.Format(Culture.Formatting, StringTable.GetOutputFormatLine(), NameRules.ToText(format)));
				if (allColumns)
				{
					if (separateFiles)
					{
						// One pass per column number, 1 up to 26 inclusive. Each pass filters the
						// whole loaded set again with a one-entry column dictionary.
						for (int columnNumber = 1; columnNumber < 27; columnNumber++)
						{
							Dictionary<Column, int> dictionary = new Dictionary<Column, int>();
							dictionary.Add((Column)columnNumber, 0);
							RecordSet filtered = FilterByColumns(records, dictionary, keyFilter);
							filtered.Header = Schema.GetPrimaryLabel(format);
							filtered.Format = ColumnMap.ForFormat(format);
							// The per-column path keeps the output's directory and extension and
							// inserts the suffix and column text before the extension. For
							// example, with outputPath "out/report.txt" and column 3, the file
							// name is "report", then the suffix, then the text for 3, then ".txt".
							string text = StringTable.GetColumnFileSuffix() + NameRules.ToText(columnNumber) + Path.GetExtension(outputPath);
							string columnPath = Path.Combine(Path.GetDirectoryName(outputPath), Path.GetFileNameWithoutExtension(outputPath) + text);
							ExportWriter.WriteRecords(filtered, columnPath, true, true, true);
						}
						// Returning here skips the combined all-columns file below, so the
						// separate and combined modes never both write.
						return;
					}
					Dictionary<Column, int> dictionary2 = new Dictionary<Column, int>();
					for (int columnNumber = 1; columnNumber < 27; columnNumber++)
					{
						dictionary2.Add((Column)columnNumber, 0);
					}
					// All 26 column numbers are keys here, so only records whose chromosome maps
					// to a column outside 1 through 26 are dropped, along with any rejected by
					// keyFilter.
					RecordSet allFiltered = FilterByColumns(records, dictionary2, keyFilter);
					allFiltered.Header = Schema.GetPrimaryLabel(format);
					allFiltered.Format = ColumnMap.ForFormat(format);
					ExportWriter.WriteRecords(allFiltered, outputPath, true, true, true);
				}
				else
				{
					Dictionary<Column, int> dictionary3 = new Dictionary<Column, int>();
					dictionary3.Add(column, 0);
					RecordSet singleFiltered = FilterByColumns(records, dictionary3, keyFilter);
					singleFiltered.Header = Schema.GetPrimaryLabel(format);
					singleFiltered.Format = ColumnMap.ForFormat(format);
					string text2 = StringTable.GetColumnFileSuffix() + NameRules.ToText((int)column) + Path.GetExtension(outputPath);
					string singlePath = Path.Combine(Path.GetDirectoryName(outputPath), Path.GetFileNameWithoutExtension(outputPath) + text2);
					ExportWriter.WriteRecords(singleFiltered, singlePath, true, true, true);
				}
			}
		}

		/// <summary>
		/// Keeps a record only when NameRules.ToColumn of its Chromosome is a key of columns; the
		/// int values in the dictionary are ignored. Format is not copied, so callers set it
		/// afterwards.
		/// </summary>
		private RecordSet FilterByColumns(RecordSet source, Dictionary<Column, int> columns, Dictionary<string, string> keyFilter)
		{
			RecordSet result = new RecordSet();
			result.Header = source.Header;
			result.Entries = new Dictionary<string, Record>();
			foreach (KeyValuePair<string, Record> item in source.Entries)
			{
				// A null or empty keyFilter imposes no key restriction. A non-empty one admits
				// only keys it contains.
				if (columns.ContainsKey(NameRules.ToColumn(item.Value.Chromosome))
					&& ((keyFilter != null && keyFilter.Count > 0 && keyFilter.ContainsKey(item.Key)) || (keyFilter == null || keyFilter.Count == 0)))
				{
					result.Entries.Add(item.Key, item.Value);
				}
			}
			return result;
		}

		/// <summary>
		/// Only firstPath is checked for existence before both files are loaded. The header is
		/// built by appending text to the primary label: the first file's name, the second file's
		/// name, a comparison marker, and a difference marker when matching is false.
		/// </summary>
		public void ExportComparison(string firstPath, string secondPath, string outputPath, ImportFormat format, bool matching, bool skipMarked)
		{
			if (File.Exists(firstPath))
			{
				Notify(string.Empty);
				Notify(StringTable.GetComparingMessage());
				Loader loader = new Loader();
				RecordSet first = loader.Load(firstPath, RawDataFormat.Autodetect, true, null);
				RecordSet second = loader.Load(secondPath, RawDataFormat.Autodetect, true, null);
				Notify(string.Format(Culture.Formatting, StringTable.GetFirstFileFormatLine(), NameRules.ToText(first.Format)));
				Notify(string.Format(Culture.Formatting, StringTable.GetFirstFileCountLine(), first.Entries.Keys.Count));
				Notify(string.Format(Culture.Formatting, StringTable.GetSecondFileFormatLine(), NameRules.ToText(second.Format)));
				Notify(string.Format(Culture.Formatting, StringTable.GetSecondFileCountLine(), second.Entries.Keys.Count));
				Notify(string.Format(Culture.Formatting, StringTable.GetOutputFormatLine(), NameRules.ToText(format)));
				// Runs with appendOther set to true, so every kept genotype also carries the
				// second file's value.
				RecordSet result = CompareRecords(first, second, matching, skipMarked, true);
				result.Header = Schema.GetPrimaryLabel(format);
				result.Format = ColumnMap.ForFormat(format);
				result.Header = result.Header + StringTable.GetFirstFileHeader() + Path.GetFileName(firstPath);
				result.Header = result.Header + StringTable.GetSecondFileHeader() + Path.GetFileName(secondPath);
				result.Header = result.Header + StringTable.GetCompareHeader();
				if (!matching)
				{
					result.Header = result.Header + StringTable.GetDifferenceHeader();
				}
				// matching is passed through as the writer's third flag, so the match and
				// difference outputs are written with different settings.
				ExportWriter.WriteRecords(result, outputPath, matching, false, true);
			}
		}

		/// <summary>
		/// Walks only keys present in both sets; keys found in just one are never reported. With
		/// matching, it keeps pairs whose genotypes NameRules.IsSame accepts; without matching, it
		/// keeps pairs it rejects. The notified count covers those kept pairs only.
		/// </summary>
		private RecordSet CompareRecords(RecordSet first, RecordSet second, bool matching, bool skipMarked, bool appendOther = true)
		{
			RecordSet result = new RecordSet();
			result.Header = first.Header;
			result.Entries = new Dictionary<string, Record>();
			int count = 0;
			foreach (KeyValuePair<string, Record> item in first.Entries)
			{
				if (!second.Entries.ContainsKey(item.Key))
				{
					continue;
				}
				Record other = second.Entries[item.Key];
				// With skipMarked, a pair where either side is a no-call bypasses the match test.
				// It is kept, uncounted, only when the first side is a real call, which means the
				// second side was the no-call.
				if (skipMarked && (NameRules.IsNoCall(item.Value.Genotype) || NameRules.IsNoCall(other.Genotype)))
				{
					if (!NameRules.IsNoCall(item.Value.Genotype))
					{
						if (appendOther)
						{
							// Rewrites the first set's record in place, for example "AG" followed
							// by the separator and then "AA". Running this again on the same
							// loaded set would append the second value again.
							item.Value.Genotype = item.Value.Genotype + StringTable.GetString38() + other.Genotype;
						}
						result.Entries.Add(item.Key, item.Value);
					}
				}
				else if (matching && NameRules.IsSame(item.Value.Genotype, other.Genotype))
				{
					count++;
					if (appendOther)
					{
						item.Value.Genotype = item.Value.Genotype + StringTable.GetString38() + other.Genotype;
					}
					result.Entries.Add(item.Key, item.Value);
				}
				else if (!matching && !NameRules.IsSame(item.Value.Genotype, other.Genotype))
				{
					count++;
					if (appendOther)
					{
						item.Value.Genotype = item.Value.Genotype + StringTable.GetString38() + other.Genotype;
					}
					result.Entries.Add(item.Key, item.Value);
				}
			}
			Notify(string.Format(Culture.Formatting, StringTable.GetMatchCountLine(), count));
			return result;
		}

		/// <summary>
		/// Requires both files to exist, unlike ExportComparison. With shared, it keeps keys
		/// present in both files. Otherwise, it keeps keys present in only one of the two, drawn
		/// from both directions.
		/// </summary>
		public void ExportMergedComparison(string firstPath, string secondPath, string outputPath, ImportFormat format, bool shared, bool skipMarked)
		{
			if (File.Exists(firstPath) && File.Exists(secondPath))
			{
				Notify(string.Empty);
				Loader loader = new Loader();
				RecordSet first = loader.Load(firstPath, RawDataFormat.Autodetect, true, null);
				RecordSet second = loader.Load(secondPath, RawDataFormat.Autodetect, true, null);
				Notify(string.Format(Culture.Formatting, StringTable.GetFirstFileFormatLine(), NameRules.ToText(first.Format)));
				Notify(string.Format(Culture.Formatting, StringTable.GetFirstFileCountLine(), first.Entries.Keys.Count));
				Notify(string.Format(Culture.Formatting, StringTable.GetSecondFileFormatLine(), NameRules.ToText(second.Format)));
				Notify(string.Format(Culture.Formatting, StringTable.GetSecondFileCountLine(), second.Entries.Keys.Count));
				Notify(string.Format(Culture.Formatting, StringTable.GetOutputFormatLine(), NameRules.ToText(format)));
				RecordSet result = null;
				result = SelectByPresence(first, second, shared, skipMarked);
				if (!shared)
				{
					RecordSet reverse = SelectByPresence(second, first, shared, skipMarked);
					// The two one-sided sets cannot share a key, since each holds only keys
					// missing from the other, so ToDictionary here cannot hit a duplicate key.
					// Entries from the second file come first.
					result.Entries = Enumerable.ToDictionary(Enumerable.Concat(reverse.Entries, result.Entries), (KeyValuePair<string, Record> pair) => pair.Key, (KeyValuePair<string, Record> pair) => pair.Value);
				}
				result.Header = Schema.GetPrimaryLabel(format);
				result.Format = ColumnMap.ForFormat(format);
				ExportWriter.WriteRecords(result, outputPath, true, true, true);
			}
		}

		/// <summary>
		/// Returns first's records chosen by whether their key is in second. shared keeps common
		/// keys and drops first-only keys; otherwise the reverse. skipMarked only matters for
		/// common keys, where it drops pairs with a no-call on either side.
		/// </summary>
		private RecordSet SelectByPresence(RecordSet first, RecordSet second, bool shared, bool skipMarked)
		{
			RecordSet result = new RecordSet();
			result.Header = first.Header;
			result.Entries = new Dictionary<string, Record>();
			foreach (KeyValuePair<string, Record> item in first.Entries)
			{
				if (second.Entries.ContainsKey(item.Key))
				{
					Record other = second.Entries[item.Key];
					if (skipMarked && (NameRules.IsNoCall(item.Value.Genotype) || NameRules.IsNoCall(other.Genotype)))
					{
						continue;
					}
					if (shared)
					{
						result.Entries.Add(item.Key, item.Value);
					}
				}
				else if (!shared)
				{
					result.Entries.Add(item.Key, item.Value);
				}
			}
			return result;
		}

		/// <summary>
		/// Only firstPath is checked for existence. The output holds every key of the first file
		/// and none that are only in the second.
		/// </summary>
		public void ExportIntersection(string firstPath, string secondPath, string outputPath, ImportFormat format, bool keepMarked)
		{
			if (File.Exists(firstPath))
			{
				Notify(string.Empty);
				Loader loader = new Loader();
				RecordSet first = loader.Load(firstPath, RawDataFormat.Autodetect, true, null);
				RecordSet second = loader.Load(secondPath, RawDataFormat.Autodetect, true, null);
				Notify(string.Format(Culture.Formatting, StringTable.GetFirstFileFormatLine(), NameRules.ToText(first.Format)));
				Notify(string.Format(Culture.Formatting, StringTable.GetFirstFileCountLine(), first.Entries.Keys.Count));
				Notify(string.Format(Culture.Formatting, StringTable.GetSecondFileFormatLine(), NameRules.ToText(second.Format)));
				Notify(string.Format(Culture.Formatting, StringTable.GetSecondFileCountLine(), second.Entries.Keys.Count));
				Notify(string.Format(Culture.Formatting, StringTable.GetOutputFormatLine(), NameRules.ToText(format)));
				RecordSet result = MarkDifferences(first, second, keepMarked);
				result.Header = Schema.GetPrimaryLabel(format);
				result.Format = ColumnMap.ForFormat(format);
				ExportWriter.WriteRecords(result, outputPath, true, true, true);
			}
		}

		/// <summary>
		/// Keeps every record of first. For a key also in second, a differing genotype is replaced
		/// with NameRules.MismatchMarker, changing the loaded record itself. With keepMarked, a
		/// pair with a no-call on either side is kept unchanged even when the values differ.
		/// </summary>
		private RecordSet MarkDifferences(RecordSet first, RecordSet second, bool keepMarked)
		{
			RecordSet result = new RecordSet();
			result.Header = first.Header;
			result.Entries = new Dictionary<string, Record>();
			foreach (KeyValuePair<string, Record> item in first.Entries)
			{
				if (second.Entries.ContainsKey(item.Key))
				{
					Record other = second.Entries[item.Key];
					if (keepMarked && (NameRules.IsNoCall(item.Value.Genotype) || NameRules.IsNoCall(other.Genotype)))
					{
						result.Entries.Add(item.Key, item.Value);
					}
					else if (NameRules.IsSame(item.Value.Genotype, other.Genotype))
					{
						result.Entries.Add(item.Key, item.Value);
					}
					else if (!NameRules.IsSame(item.Value.Genotype, other.Genotype))
					{
						item.Value.Genotype = NameRules.MismatchMarker;
						result.Entries.Add(item.Key, item.Value);
					}
				}
				else
				{
					// Keys absent from second are kept with their original genotype, so the output
					// can't tell them apart from matching keys.
					result.Entries.Add(item.Key, item.Value);
				}
			}
			return result;
		}

		public void ExportPositiveEntries(string inputPath, string outputPath, ImportFormat format)
		{
			if (File.Exists(inputPath))
			{
				Notify(string.Empty);
				Loader loader = new Loader();
				RecordSet records = loader.Load(inputPath, RawDataFormat.Autodetect, true, null);
				Notify(string.Format(Culture.Formatting, StringTable.GetFileFormatLine(), NameRules.ToText(records.Format)));
				Notify(string.Format(Culture.Formatting, StringTable.GetRecordCountLine(), records.Entries.Keys.Count));
				Notify(string.Format(Culture.Formatting, StringTable.GetOutputFormatLine(), NameRules.ToText(format)));
				// The result holds the loaded Record objects, and its Header and Format are set
				// after filtering.
				RecordSet result = new RecordSet();
				result.Entries = new Dictionary<string, Record>();
				foreach (KeyValuePair<string, Record> item in records.Entries)
				{
					// Only records whose text passes IsNoCall are exported; all others are
					// dropped.
					if (NameRules.IsNoCall(item.Value.Genotype))
					{
						result.Entries.Add(item.Key, item.Value);
					}
				}
				result.Header = Schema.GetPrimaryLabel(format);
				result.Format = ColumnMap.ForFormat(format);
				ExportWriter.WriteRecords(result, outputPath, true, true, true);
			}
		}

		/// <summary>
		/// positive keeps records NameRules.IsHeterozygous accepts, and false keeps every other
		/// record. Running it once with each flag therefore splits the input into two files with no
		/// overlap.
		/// </summary>
		public void ExportClassified(string inputPath, string outputPath, ImportFormat format, bool positive)
		{
			if (File.Exists(inputPath))
			{
				Notify(string.Empty);
				Loader loader = new Loader();
				RecordSet records = loader.Load(inputPath, RawDataFormat.Autodetect, true, null);
				Notify(string.Format(Culture.Formatting, StringTable.GetFileFormatLine(), NameRules.ToText(records.Format)));
				Notify(string.Format(Culture.Formatting, StringTable.GetRecordCountLine(), records.Entries.Keys.Count));
				Notify(string.Format(Culture.Formatting, StringTable.GetOutputFormatLine(), NameRules.ToText(format)));
				RecordSet result = new RecordSet();
				result.Entries = new Dictionary<string, Record>();
				foreach (KeyValuePair<string, Record> item in records.Entries)
				{
					bool isHeterozygous = NameRules.IsHeterozygous(item.Value.Genotype);
					if ((positive && isHeterozygous) || (!positive && !isHeterozygous))
					{
						result.Entries.Add(item.Key, item.Value);
					}
				}
				result.Header = Schema.GetPrimaryLabel(format);
				result.Format = ColumnMap.ForFormat(format);
				ExportWriter.WriteRecords(result, outputPath, true, true, true);
			}
		}

		/// <summary>
		/// Keeps the source records whose key is present in keys; the int values of keys are
		/// ignored. The output follows the source's enumeration order.
		/// </summary>
		public RecordSet FilterByKeys(RecordSet source, bool option, Dictionary<string, int> keys)
		{
			RecordSet result = new RecordSet();
			result.Header = source.Header;
			result.Entries = new Dictionary<string, Record>();
			foreach (KeyValuePair<string, Record> item in source.Entries)
			{
				if (keys.ContainsKey(item.Key))
				{
					result.Entries.Add(item.Key, item.Value);
				}
			}
			return result;
		}

		/// <summary>
		/// A span applies only when some reading in ReadingStore has a kind equal to the span's
		/// Chromosome. A record matches when its Column equals that Chromosome and Start &lt;= PositionNumber &lt;=
		/// End, both ends inclusive. For example, span 100 to 200 keeps ordinals 100 and 200.
		/// </summary>
		public RecordSet FilterByRules(RecordSet source, bool option, List<Segment> spans)
		{
			RecordSet result = new RecordSet();
			result.Header = source.Header;
			result.Entries = new Dictionary<string, Record>();
			// Work grows with readings times matching spans times records, because the full entry
			// set is scanned once for every applicable span of every reading.
			foreach (Reading reading in ReadingStore.entries)
			{
				foreach (Segment span in Enumerable.Where(spans, (Segment candidate) => candidate.Chromosome == reading.GetKind()))
				{
					foreach (KeyValuePair<string, Record> entry in Enumerable.Where(source.Entries, delegate (KeyValuePair<string, Record> pair)
					{
						if (span.Chromosome == pair.Value.Column && span.Start <= pair.Value.PositionNumber)
						{
							return pair.Value.PositionNumber <= span.End;
						}
						return false;
					}))
					{
						// A record covered by several spans, or reached through several readings
						// of the same kind, would otherwise be added twice and make Add throw. The
						// first hit is kept.
						if (!result.Entries.ContainsKey(entry.Key))
						{
							result.Entries.Add(entry.Key, entry.Value);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Builds the whole text in memory, one line per record, passing Chromosome, Position and
		/// Rsid in that order as the format arguments. WriteAllText replaces any existing output.
		/// An input with no records yields an empty file.
		/// </summary>
		public void ExportAsText(string inputPath, string outputPath, ImportFormat format, bool option)
		{
			if (!File.Exists(inputPath))
			{
				return;
			}
			Notify(string.Empty);
			Loader loader = new Loader();
			RecordSet records = loader.Load(inputPath, RawDataFormat.Autodetect, true, null);
			Notify(string.Format(Culture.Formatting, StringTable.GetFileFormatLine(), NameRules.ToText(records.Format)));
			Notify(string.Format(Culture.Formatting, StringTable.GetRecordCountLine(), records.Entries.Keys.Count));
			Notify(string.Format(Culture.Formatting, StringTable.GetOutputFormatLine(), NameRules.ToText(format)));
			StringBuilder stringBuilder = new StringBuilder();
			foreach (KeyValuePair<string, Record> item in records.Entries)
			{
				stringBuilder.AppendFormat(StringTable.GetTextLineFormat(), item.Value.Chromosome, item.Value.Position, item.Value.Rsid);
				// Each formatted line gets its own line break, so a non-empty output ends with a
				// newline.
				stringBuilder.AppendLine();
			}
			File.WriteAllText(outputPath, stringBuilder.ToString());
		}

		/// <summary>
		/// Streams records one at a time through LineReader, instead of loading the full set as the
		/// other exports do, and writes one line per usable record.
		/// </summary>
		public void ExportNonBlankLines(string inputPath, string outputPath)
		{
			if (!File.Exists(inputPath))
			{
				return;
			}
			Notify(string.Empty);
			long written = 0L;
			long combined = 0L;
			long skipped = 0L;
			// Both the reader and the writer are disposed before the totals are reported, so the
			// output is closed by the time the counts arrive.
			using (LineReader reader = new LineReader(inputPath, RawDataFormat.Autodetect, true))
			{
				using (StreamWriter streamWriter = CompressionUtils.CreateTextWriter(outputPath, null, 65536))
				{
					Notify(string.Format(Culture.Formatting, StringTable.GetFileFormatLine(), NameRules.ToText(reader.Format)));
					foreach (Record record in reader.ReadEntries())
					{
						bool isCombined;
						string text = FormatLine(record, out isCombined);
						if (string.IsNullOrWhiteSpace(text))
						{
							skipped++;
							continue;
						}
						streamWriter.WriteLine(text);
						written++;
						if (isCombined)
						{
							combined++;
						}
					}
				}
			}
			Notify(string.Format(Culture.Formatting, StringTable.GetWrittenCountLine(), written));
			Notify(string.Format(Culture.Formatting, StringTable.GetCombinedCountLine(), combined));
			// The skipped count is reported only when at least one record produced a blank line.
			if (skipped > 0)
			{
				Notify(string.Format(Culture.Formatting, StringTable.GetSkippedCountLine(), skipped));
			}
		}

		/// <summary>
		/// A non-blank Rsid wins and is returned trimmed. Otherwise Chromosome and Position are both
		/// required and are joined by the separator, which sets combined. If neither case applies,
		/// an empty string is returned and the caller counts the line as skipped.
		/// </summary>
		private static string FormatLine(Record record, out bool combined)
		{
			// combined starts false so every early return reports an uncombined line. A null
			// record yields an empty string and is counted as skipped by ExportNonBlankLines. For
			// example, Rsid " rs1 " gives "rs1". A blank Rsid with Chromosome "1" and Position
			// "100" gives "1", the separator and "100".
			combined = false;
			if (record == null)
			{
				return string.Empty;
			}
			string rsid = ((record.Rsid == null) ? string.Empty : record.Rsid.Trim());
			if (!string.IsNullOrWhiteSpace(rsid))
			{
				return rsid;
			}
			string chromosome = ((record.Chromosome == null) ? string.Empty : record.Chromosome.Trim());
			string position = ((record.Position == null) ? string.Empty : record.Position.Trim());
			if (string.IsNullOrWhiteSpace(chromosome) || string.IsNullOrWhiteSpace(position))
			{
				return string.Empty;
			}
			combined = true;
			return chromosome + StringTable.GetString78() + position;
		}

		/// <summary>
		/// Writes the per-allele copies from SplitRecords to two outputs that share the same keys.
		/// Both are written with the first two writer flags false.
		/// </summary>
		public void ExportSplitPair(string inputPath, string firstOutputPath, string secondOutputPath, ImportFormat format)
		{
			if (File.Exists(inputPath))
			{
				Notify(string.Empty);
				Notify(StringTable.GetComparingMessage());
				Loader loader = new Loader();
				RecordSet records = loader.Load(inputPath, RawDataFormat.Autodetect, true, null);
				Notify(string.Format(Culture.Formatting, StringTable.GetFirstFileFormatLine(), NameRules.ToText(records.Format)));
				Notify(string.Format(Culture.Formatting, StringTable.GetFirstFileCountLine(), records.Entries.Keys.Count));
				Notify(string.Format(Culture.Formatting, StringTable.GetOutputFormatLine(), NameRules.ToText(format)));
				(RecordSet, RecordSet) halves = SplitRecords(records);
				RecordSet firstHalf = halves.Item1;
				RecordSet secondHalf = halves.Item2;
				firstHalf.Header = Schema.GetPrimaryLabel(format);
				firstHalf.Format = ColumnMap.ForFormat(format);
				secondHalf.Header = Schema.GetPrimaryLabel(format);
				secondHalf.Format = ColumnMap.ForFormat(format);
				ExportWriter.WriteRecords(firstHalf, firstOutputPath, false, false, true);
				ExportWriter.WriteRecords(secondHalf, secondOutputPath, false, false, true);
			}
		}

		/// <summary>
		/// Splits each record into two. The first copy's genotype is the FirstAllele value written
		/// twice, and the second copy's genotype is the SecondAllele value written twice, so a value
		/// "A" becomes "AA". Rsid, Position and Chromosome are copied to both. No header is set here; the
		/// caller sets it.
		/// </summary>
		private (RecordSet, RecordSet) SplitRecords(RecordSet source)
		{
			RecordSet firstSet = new RecordSet();
			RecordSet secondSet = new RecordSet();
			foreach (KeyValuePair<string, Record> item in source.Entries)
			{
				Record record = item.Value;
				Record firstRecord = new Record();
				firstRecord.Genotype = record.FirstAllele;
				// If FirstAllele is null, C# string concatenation treats null as empty, so the
				// doubled genotype becomes an empty string rather than null.
				firstRecord.Genotype = firstRecord.Genotype + firstRecord.Genotype;
				firstRecord.Rsid = record.Rsid;
				firstRecord.Position = record.Position;
				firstRecord.Chromosome = record.Chromosome;
				Record secondRecord = new Record();
				secondRecord.Genotype = record.SecondAllele;
				secondRecord.Genotype = secondRecord.Genotype + secondRecord.Genotype;
				secondRecord.Rsid = record.Rsid;
				secondRecord.Position = record.Position;
				secondRecord.Chromosome = record.Chromosome;
				firstSet.Entries.Add(item.Key, firstRecord);
				secondSet.Entries.Add(item.Key, secondRecord);
			}
			return new ValueTuple<RecordSet, RecordSet>(firstSet, secondSet);
		}
	}
    /// <summary>
    /// Maps an ImportFormat to label text from StringTable. The export methods use the primary
    /// label as a whole output header.
    /// </summary>
    public static class Schema
    {
        public static string GetPrimaryLabel(ImportFormat format)
        {
            switch (format)
            {
                case ImportFormat.TwentyThreeAndMe:
                    return StringTable.GetTwentyThreeAndMePrimaryLabel();
                case ImportFormat.Ancestry:
                    return StringTable.GetAncestryPrimaryLabel();
                // Any format other than the two named ones gets an empty header.
                default:
                    return string.Empty;
            }
        }

        public static string GetSecondaryLabel(ImportFormat format)
        {
            switch (format)
            {
                case ImportFormat.TwentyThreeAndMe:
                    return StringTable.GetTwentyThreeAndMeSecondaryLabel();
                case ImportFormat.Ancestry:
                    return StringTable.GetAncestrySecondaryLabel();
                default:
                    return string.Empty;
            }
        }
    }
    /// <summary>
    /// Holds four integer counters, each exposed as a read method and an overloaded write method
    /// with the same name. Every counter starts at zero and is not checked against the others.
    /// </summary>
    public sealed class ComparisonTally
	{
		private int firstRowCount;

		private int secondRowCount;

		private int matchedCount;

		private int unmatchedCount;

		public int FirstRowCount()
		{
			return firstRowCount;
		}

		public void FirstRowCount(int value)
		{
			firstRowCount = value;
		}

		public int SecondRowCount()
		{
			return secondRowCount;
		}

		public void SecondRowCount(int value)
		{
			secondRowCount = value;
		}

		public int MatchedCount()
		{
			return matchedCount;
		}

		public void MatchedCount(int value)
		{
			matchedCount = value;
		}

		public int UnmatchedCount()
		{
			return unmatchedCount;
		}

		public void UnmatchedCount(int value)
		{
			unmatchedCount = value;
		}
	}
}
