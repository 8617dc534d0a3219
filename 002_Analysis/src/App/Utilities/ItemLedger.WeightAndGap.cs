namespace App.Utilities
{
    public partial class ItemLedger
    {
        /// <summary>
        /// A segment's length in cM: the Centimorgans span between its indices, as IsLongEnough measures
        /// it, or Change() when Centimorgans does not cover them.
        /// </summary>
        internal static double GetWeight(Tracker package)
        {
            if (Tracker.Centimorgans != null && package.StartIndex >= 0 && package.EndIndex < Tracker.Centimorgans.Count && package.StartIndex < Tracker.Centimorgans.Count)
                return Tracker.Centimorgans[package.EndIndex] - Tracker.Centimorgans[package.StartIndex];
            return package.Change();
        }

        /// <summary>
        /// The markers from current's exit to next's anchor; touching segments give 0.
        /// </summary>
        private static int GetGap(Tracker current, Tracker next)
        {
            return next.AnchorIndex - current.ExitIndex;
        }
    }
}
