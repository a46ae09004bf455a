/*
 * Converts between doubles and text using en-US number formatting, whatever the machine's culture.
 */
using System;
using System.Globalization;

namespace ImpresoraFiscal.Hasar._2G
{
    public static class Helper
    {
        public static Double Convertir(String sDecimal)
        {
            // Accepts . as the decimal point and , as the thousands separator, so "1,234.5" gives
            // 1234.5. Invalid text throws FormatException.
            return Double.Parse(sDecimal, new CultureInfo("en-US").NumberFormat);
        }

        public static String Convertir(Double Decimal)
        {
            // Always gives two rounded decimals with no grouping, so 15 gives "15.00".
            return Decimal.ToString("0.00", new CultureInfo("en-US").NumberFormat);
        }
    }
}
