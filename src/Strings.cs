/*
 * Turns game values into the upper-case texts shown on screen. Numbers pass through Group, which
 * puts an apostrophe between each group of three digits. The F and B forms both add a "$ " or "BRL
 * " prefix and give the same text, while WO leaves out the prefix. The enum and index lookups
 * return an empty string for any value they do not list, except Month2String, which indexes an
 * array.
 */
using System;
using System.Globalization;

namespace OI2
{
    public static class Strings
    {
        /// <summary>
        /// Works on the absolute value widened to long, so int.MinValue does not overflow in
        /// Math.Abs. Apostrophes go in from the right every three digits, then the sign is put
        /// back: -1234567 gives "-1'234'567", while 999 stays "999".
        /// </summary>
        private static string Group(int value)
        {
            string digits = Math.Abs((long)value).ToString(CultureInfo.InvariantCulture);
            for (int i = digits.Length - 3; i > 0; i -= 3)
            {
                digits = digits.Insert(i, "'");
            }
            return (value < 0 ? "-" : "") + digits;
        }

        public static string Cash2StringF(int cash) { return "$ " + Group(cash); }
        public static string Barrel2StringF(int barrel) { return "BRL " + Group(barrel); }
        public static string Cash2StringB(int cash) { return "$ " + Group(cash); }
        public static string Barrel2StringB(int barrel) { return "BRL " + Group(barrel); }
        public static string Cash2StringWO(int cash) { return Group(cash); }
        public static string Barrel2StringWO(int barrel) { return Group(barrel); }

        /// <summary>
        /// Always two decimals with a point, whatever the system culture is: 3.1 gives "3.10".
        /// </summary>
        public static string Float2String(float value)
        {
            return value.ToString("0.00", CultureInfo.InvariantCulture);
        }

        public static string Continent2String(ContinentType continent)
        {
            switch (continent)
            {
                case ContinentType.Alaska: return "ALASKA";
                case ContinentType.NorthAmerica: return "NORTH AMERICA";
                case ContinentType.CentralAmerica: return "CENTRAL AMERICA";
                case ContinentType.SouthAmerica: return "SOUTH AMERICA";
                case ContinentType.Europe: return "EUROPE";
                case ContinentType.Russia: return "RUSSIA";
                case ContinentType.GolfRegion: return "GULF REGION";
                case ContinentType.Indochine: return "INDOCHINA";
                case ContinentType.Australia: return "AUSTRALIA";
            }
            return "";
        }

        public static string Company2String(Company company)
        {
            switch (company)
            {
                case Company.TransOil: return "TRANSOIL";
                case Company.AllAmerica: return "ALL AMERICAN OIL";
                case Company.Explora: return "EXPLORA";
                case Company.InterOil: return "INTEROIL";
                case Company.Government: return "GOVERNMENT";
            }
            return "";
        }

        /// <summary>
        /// Expects months 1 to 12; any other value is outside the array and throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static string Month2String(int month)
        {
            string[] months = { "JANUARY", "FEBRUARY", "MARCH", "APRIL", "MAY", "JUNE", "JULY", "AUGUST", "SEPTEMBER", "OCTOBER", "NOVEMBER", "DECEMBER" };
            return months[month - 1];
        }

        public static string Target2String(AttackType target)
        {
            switch (target)
            {
                case AttackType.Oilfields: return "OIL FIELDS";
                case AttackType.Tanks: return "OIL TANKS";
                case AttackType.Prices: return "OIL PRICE";
                case AttackType.Demands: return "OIL DEMAND";
            }
            return "";
        }

        /// <summary>
        /// Only types 0, 1 and 2 have a text.
        /// </summary>
        public static string Extinguish2String(int type)
        {
            switch (type)
            {
                case 0: return "50 %";
                case 1: return "70 %";
                case 2: return "90 %";
            }
            return "";
        }

        /// <summary>
        /// Damage2String(30, 2) gives "30 % FOR 2 MONTH(S)".
        /// </summary>
        public static string Damage2String(int percent, int months)
        {
            return percent + " % FOR " + months + " MONTH(S)";
        }
    }
}
