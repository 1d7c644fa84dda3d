// Stand-in for the Precise Locale asset: the currency of this machine's culture ($/USD when it has none).
using System.Globalization;

public static class PreciseLocale
{
    static bool Invariant => CultureInfo.CurrentCulture.Name == "";

    public static string GetCurrencySymbol() => Invariant ? "$" : CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol;

    internal static string CurrencyCode => Invariant ? "USD" : RegionInfo.CurrentRegion.ISOCurrencySymbol;
}
