namespace App.Utilities
{
    public partial class WeightedItemLedger
    {
        private static double GetWeight(Tracker package) { return ItemLedger.GetWeight(package); }
    }
}
