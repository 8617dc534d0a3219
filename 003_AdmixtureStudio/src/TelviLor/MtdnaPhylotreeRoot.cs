/*
 * Recursive tree model: a root points to one Haplogroup, which has a name, Details of one string
 * plus a string list, and children as an array or one nested Haplogroup.
 */
using TelviLorGui;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TelviLor
{
    public class MtdnaPhylotreeRoot
    {
        public Haplogroup haplogroup { get; set; }
    }
    public class Haplogroup
    {
        public string name { get; set; }
        public Details details { get; set; }
        public Haplogroup[] haplogroups { get; set; }
        public Haplogroup haplogroup { get; set; }
    }
    public class Details
    {
        public string poly_single { get; set; }
        public List<string> poly { get; set; }
    }

}
