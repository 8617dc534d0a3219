/*
 * Holds one segment's values as plain settable properties, each backed by a private field declared
 * at the end of the class. The only logic is the constructor, which starts Items as an empty list,
 * and the computed Megabases. Nothing here ties ItemCount to Items.Count, checks that Start is at
 * most End, or matches StartRsid and EndRsid to the bounds, so any such relation is up to the code
 * that sets them.
 */
using System.Collections.Generic;

namespace Analysis
{
    public class Segment
    {
        public Column Chromosome
        {
            get
            {
                return chromosome;
            }
            set
            {
                chromosome = value;
            }
        }

        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }

        /// <summary>
        /// Start and End are stored as int, and Megabases reads both on every access.
        /// </summary>
        public int Start
        {
            get
            {
                return start;
            }
            set
            {
                start = value;
            }
        }

        public int End
        {
            get
            {
                return end;
            }
            set
            {
                end = value;
            }
        }

        public string StartRsid
        {
            get
            {
                return startRsid;
            }
            set
            {
                startRsid = value;
            }
        }

        public string EndRsid
        {
            get
            {
                return endRsid;
            }
            set
            {
                endRsid = value;
            }
        }

        /// <summary>
        /// ItemCount and SkippedCount are independent counters, and nothing here updates them when
        /// Items changes.
        /// </summary>
        public int ItemCount
        {
            get
            {
                return itemCount;
            }
            set
            {
                itemCount = value;
            }
        }

        public int SkippedCount
        {
            get
            {
                return skippedCount;
            }
            set
            {
                skippedCount = value;
            }
        }

        public double AverageValue
        {
            get
            {
                return averageValue;
            }
            set
            {
                averageValue = value;
            }
        }

        /// <summary>
        /// Items is non-null after construction, but the setter accepts null, after which the
        /// getter returns null.
        /// </summary>
        public List<Record> Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
            }
        }

        public double Centimorgans
        {
            get
            {
                return centimorgans;
            }
            set
            {
                centimorgans = value;
            }
        }

        public bool IsValid
        {
            get
            {
                return isValid;
            }
            set
            {
                isValid = value;
            }
        }

        public string Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
            }
        }

        public string Category
        {
            get
            {
                return category;
            }
            set
            {
                category = value;
            }
        }

        public string Notes
        {
            get
            {
                return notes;
            }
            set
            {
                notes = value;
            }
        }

        /// <summary>
        /// End - Start in millions, with its fraction: a difference of 2,500,000 gives 2.5. The
        /// subtraction itself is done in int.
        /// </summary>
        public double Megabases
        {
            get
            {
                // Bounds in reverse order give a negative result: Start 3,000,000 and End
                // 2,000,000 give -1.0.
                return (this.End - this.Start) / 1_000_000.0;
            }
        }

        /// <summary>
        /// Only Items is initialized, so the string properties start null, the numbers start at
        /// zero and IsValid starts false.
        /// </summary>
        public Segment()
        {
            this.Items = new List<Record>();
        }

        private Column chromosome;

        private string label;

        private int start;

        private int end;

        private string startRsid;

        private string endRsid;

        private int itemCount;

        private int skippedCount;

        private double averageValue;

        private List<Record> items;

        private double centimorgans;

        private bool isValid;

        private string owner;

        private string category;

        private string notes;
    }
}
