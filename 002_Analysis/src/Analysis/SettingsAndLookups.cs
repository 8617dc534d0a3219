/*
 * Holds the analysis run's settings and login fields as plain get/set pairs, and provides two
 * lookups. RecordIndex reads a whitespace-separated text file on its first Find into a dictionary
 * keyed by the upper-cased first column, so lookups ignore case. ReadingStore is a fixed table
 * built once by its static constructor. It pairs each Column value with a long amount and is
 * searched linearly, either by enum value or by its integer code. The settings and credential
 * classes only store what callers set; nothing here validates or persists them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Analysis
{
    /// <summary>
    /// Mutable bag of options: every getter returns its field unchanged and every setter overwrites
    /// it without checks, so the defaults below hold only until a caller sets a value.
    /// </summary>
    internal class ScanSettings
    {

        /// <summary>
        /// Exposed through the Mappings property; it starts null until assigned, so readers must
        /// allow for null.
        /// </summary>
        private List<(string, string)> fromFileOption;
        private string AnalysisFolder;
        private string CodisDataFolder;
        private string CodisDataFileName;
        private bool CpSSFDataOnly;
        private string NewProjectName;
        private bool IsSGS;
        private bool IsMPS;
        private List<Column> TargetCodises;
        private ImportFormat TargetKit;
        private bool Paused;
        /// <summary>
        /// Fields initialized here carry their defaults; the others start at null, false, zero or
        /// default(ImportFormat).
        /// </summary>
        private bool VerifyAllSampleTemplate = true;
        private bool VerifyAllMarkers = true;
        private bool Compress;
        private bool ReportAfterAnalysis = true;
        private bool Logging = true;
        private int TemplateForAnalysisValueControl = 8;
        private int TemplateForAnalysisValueCase = 30;
        private int TemplateForAnalysisValueEnrich = 30;
        private bool Follow;
        private bool Headless;
        private bool IsAuthorize = true;
        /// <summary>
        /// The rate fields are kept exactly as given, with no range checks, so nothing here keeps
        /// MinCpRate below MaxCpRate.
        /// </summary>
        private double MinCpRate = 2;
        private double MaxCpRate = 60;
        private double HeteroRate = 3;
        private double MitochondrialThHomoRate = 54.69;

        public List<(string, string)> Mappings
        {
            get { return fromFileOption; }
            set { fromFileOption = value; }
        }

        public string GetAnalysisFolder()
        {
            return AnalysisFolder;
        }

        public void SetAnalysisFolder(string value)
        {
            AnalysisFolder = value;
        }

        public string GetCodisDataFolder()
        {
            return CodisDataFolder;
        }

        public void SetCodisDataFolder(string value)
        {
            CodisDataFolder = value;
        }

        public string GetCodisDataFileName()
        {
            return CodisDataFileName;
        }

        public void SetCodisDataFileName(string value)
        {
            CodisDataFileName = value;
        }

        public bool GetCpSSFDataOnly()
        {
            return CpSSFDataOnly;
        }

        public void SetCpSSFDataOnly(bool value)
        {
            CpSSFDataOnly = value;
        }

        public string GetNewProjectName()
        {
            return NewProjectName;
        }

        public void SetNewProjectName(string value)
        {
            NewProjectName = value;
        }

        public bool GetIsSGS()
        {
            return IsSGS;
        }

        public void SetIsSGS(bool value)
        {
            IsSGS = value;
        }

        public bool GetIsMPS()
        {
            return IsMPS;
        }

        public void SetIsMPS(bool value)
        {
            IsMPS = value;
        }

        public List<Column> GetTargetCodises()
        {
            return TargetCodises;
        }

        public void SetTargetCodises(List<Column> value)
        {
            TargetCodises = value;
        }

        public ImportFormat GetTargetKit()
        {
            return TargetKit;
        }

        public void SetTargetKit(ImportFormat value)
        {
            TargetKit = value;
        }

        public bool GetPaused()
        {
            return Paused;
        }

        public void SetPaused(bool value)
        {
            Paused = value;
        }

        public bool GetVerifyAllSampleTemplate()
        {
            return VerifyAllSampleTemplate;
        }

        public void SetVerifyAllSampleTemplate(bool value)
        {
            VerifyAllSampleTemplate = value;
        }

        public bool GetVerifyAllMarkers()
        {
            return VerifyAllMarkers;
        }

        public void SetVerifyAllMarkers(bool value)
        {
            VerifyAllMarkers = value;
        }

        public bool GetCompress()
        {
            return Compress;
        }

        public void SetCompress(bool value)
        {
            Compress = value;
        }

        public bool GetReportAfterAnalysis()
        {
            return ReportAfterAnalysis;
        }

        public void SetReportAfterAnalysis(bool value)
        {
            ReportAfterAnalysis = value;
        }

        public bool GetLogging()
        {
            return Logging;
        }

        public void SetLogging(bool value)
        {
            Logging = value;
        }

        public int GetTemplateForAnalysisValueControl()
        {
            return TemplateForAnalysisValueControl;
        }

        public void SetTemplateForAnalysisValueControl(int value)
        {
            TemplateForAnalysisValueControl = value;
        }

        public int GetTemplateForAnalysisValueCase()
        {
            return TemplateForAnalysisValueCase;
        }

        public void SetTemplateForAnalysisValueCase(int value)
        {
            TemplateForAnalysisValueCase = value;
        }

        public int GetTemplateForAnalysisValueEnrich()
        {
            return TemplateForAnalysisValueEnrich;
        }

        public void SetTemplateForAnalysisValueEnrich(int value)
        {
            TemplateForAnalysisValueEnrich = value;
        }

        public bool GetFollow()
        {
            return Follow;
        }

        public void SetFollow(bool value)
        {
            Follow = value;
        }

        public bool GetHeadless()
        {
            return Headless;
        }

        public void SetHeadless(bool value)
        {
            Headless = value;
        }

        /// <summary>
        /// Reads the IsAuthorize field, which defaults to true; SetImages writes that same field.
        /// </summary>
        public bool GetImages()
        {
            return IsAuthorize;
        }

        public void SetImages(bool value)
        {
            IsAuthorize = value;
        }

        public double GetMinCpRate()
        {
            return MinCpRate;
        }

        public void SetMinCpRate(double value)
        {
            MinCpRate = value;
        }

        public double GetMaxCpRate()
        {
            return MaxCpRate;
        }

        public void SetMaxCpRate(double value)
        {
            MaxCpRate = value;
        }

        public double GetHeteroRate()
        {
            return HeteroRate;
        }

        public void SetHeteroRate(double value)
        {
            HeteroRate = value;
        }

        public double GetMitochondrialThHomoRate()
        {
            return MitochondrialThHomoRate;
        }

        public void SetMitochondrialThHomoRate(double value)
        {
            MitochondrialThHomoRate = value;
        }

    }

    /// <summary>
    /// Holds a username and password as plain strings set by callers; both start null.
    /// </summary>
    internal class Credentials
    {
        private string Username;
        private string Password;

        public string GetUsername()
        {
            return Username;
        }

        public void SetUsername(string value)
        {
            Username = value;
        }

        public string GetPassword()
        {
            return Password;
        }

        public void SetPassword(string value)
        {
            Password = value;
        }
    }

    /// <summary>
    /// Lazily loaded index over one file: the constructor only stores the path, and the first Find
    /// triggers the read.
    /// </summary>
    public class RecordIndex
    {

        private string FilePath;
        /// <summary>
        /// Null until a load finds the file; keys are upper-cased Rsid values taken from the first
        /// column.
        /// </summary>
        private Dictionary<string, Record> records;


        public RecordIndex(string filePath)
        {
            FilePath = filePath;
        }

        /// <summary>
        /// Returns false without touching records when the file is missing, so an earlier load
        /// stays in place.
        /// </summary>
        private bool LoadData(string path)
        {

            if (!File.Exists(path))
            {
                return false;
            }

            // A fresh dictionary replaces any earlier one, so a reload drops records that are no
            // longer in the file.
            records = new Dictionary<string, Record>();

            foreach (string Line in File.ReadLines(path))
            {

                // Splits on a tab or a single space, and runs of separators yield empty fields.
                // For example, "rs1  1 100 AG" with two spaces gives ["rs1","","1","100","AG"], so
                // Chromosome is empty and Position and Genotype shift to "1" and "100".
                var values = Line.Split('\t',' ');
                // Lines with fewer than four fields are skipped; fields after the fourth are
                // ignored.
                if (values.Length >= 4)
                {
                    Record record = new Record();
                    record.Rsid = values[0];
                    record.Chromosome = values[1];
                    record.Position = values[2];
                    record.Genotype = values[3];
                    // Lines whose first field is empty or whitespace are not indexed.
                    if (! string.IsNullOrWhiteSpace( record.Rsid ))
                    { 
                        // Duplicate ids keep the last line read: "rs5" followed later by "RS5"
                        // both map to key RS5, and the second record replaces the first.
                        if (records.ContainsKey(record.Rsid.ToUpper()))
                        {
                            records[record.Rsid.ToUpper()] = record;
                        } else 
                        {
                            records.Add(record.Rsid.ToUpper(), record);
                        }
                    }


                }

            }

            return true;

        }

        /// <summary>
        /// Returns the record whose first field matches LocusID ignoring case; for example,
        /// Find("rs123") looks up key RS123. It returns null when the file is missing or the id is
        /// absent. Once records are loaded, a null LocusID throws NullReferenceException at
        /// ToUpper.
        /// </summary>
        public Record Find(string LocusID)
        {
            // Loading runs when nothing is cached yet. If the file held no indexable lines,
            // records stays empty and the file is read again on every call.
            if(records == null || records.Count == 0 ) 
            { 
                LoadData(FilePath); 
            }

            // records is still null here when the file did not exist, so that case returns null
            // instead of throwing.
            if(records == null || !records.ContainsKey(LocusID.ToUpper() ) )
            {
                return null;
            }


            return records[LocusID.ToUpper()];
        }


    }

    /// <summary>
    /// Pairs a Column value with a long amount; ReadingStore builds its table from these.
    /// </summary>
    public class Reading
    {
        private Column Kind;
        private long Amount;

        public Column GetKind()
        {
            return Kind;
        }

        public void SetKind(Column value)
        {
            Kind = value;
        }

        public long GetAmount()
        {
            return Amount;
        }

        public void SetAmount(long value)
        {
            Amount = value;
        }
    }

    public static class ReadingStore
    {
        /// <summary>
        /// Public and mutable, so any code may replace or edit the list and both Find overloads see
        /// the change. If it is set to null, Find throws ArgumentNullException from FirstOrDefault.
        /// </summary>
        public static List<Reading> entries;

        /// <summary>
        /// Linear scan that returns the first entry with this Column, or null if none matches.
        /// </summary>
        public static Reading Find(Column kind)
        {
            return entries.FirstOrDefault(reading => kind == reading.GetKind());
        }

        /// <summary>
        /// Compares against each entry's Column cast to int, so a code that matches no entry
        /// returns null.
        /// </summary>
        public static Reading Find(int code)
        {
            return entries.FirstOrDefault(reading => code == (int)reading.GetKind());
        }

        /// <summary>
        /// Runs once before ReadingStore is first used, so entries is filled before any Find call.
        /// </summary>
        static ReadingStore()
        {
            // Local helper so that each table row is a single expression.
            Reading Create(Column kind, long amount)
            {
                Reading reading = new Reading();
                reading.SetKind(kind);
                reading.SetAmount(amount);
                return reading;
            }

            // Twenty-four rows, one for each Column from Slot01 to Slot24, each appearing exactly
            // once, so a search by any of these values finds a single matching row.
            entries = new List<Reading> { Create(Column.Slot01, 249250621),
                Create(Column.Slot02, 243199273),
                Create(Column.Slot03, 198022430),
                Create(Column.Slot04, 191154276),
                Create(Column.Slot05, 180915260),
                Create(Column.Slot06, 171115067),
                Create(Column.Slot07, 159138663),
                Create(Column.Slot08, 146364022),
                Create(Column.Slot09, 141213431),
                Create(Column.Slot10, 135534747),
                Create(Column.Slot11, 135006516),
                Create(Column.Slot12, 133851895),
                Create(Column.Slot13, 115169878),
                Create(Column.Slot14, 107349540),
                Create(Column.Slot15, 102531392),
                Create(Column.Slot16, 90354753),
                Create(Column.Slot17, 81195210),
                Create(Column.Slot18, 78077248),
                Create(Column.Slot19, 59128983),
                Create(Column.Slot20, 63025520),
                Create(Column.Slot21, 48129895),
                Create(Column.Slot22, 51304566),
                Create(Column.Slot23, 155270560),
                Create(Column.Slot24, 59373566)};
        }


    }

}
