namespace App.Utilities
{
    public partial class ItemLedger
    {
        /// <summary>
        /// A segment's length in cM: the Prices span between its indices, as IsMoveAbove measures
        /// it, or Change() when Prices does not cover them.
        /// </summary>
        internal static double GetWeight(Tracker package)
        {
            if (Tracker.Prices != null && package.StartIndex >= 0 && package.EndIndex < Tracker.Prices.Count && package.StartIndex < Tracker.Prices.Count)
                return Tracker.Prices[package.EndIndex] - Tracker.Prices[package.StartIndex];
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
