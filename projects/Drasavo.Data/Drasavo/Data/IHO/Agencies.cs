using System;
using System.Collections.Generic;

namespace Drasavo.Data.IHO
{
    /// <summary>
    /// Provides access to the IHO Hydrographic Offices
    /// </summary>
    public static class Agencies
    {
        /// <summary>
        /// Enquires whether <paramref name="code"/> is a valid IHO Agency code
        /// </summary>
        /// <param name="code">Numeric code to query</param>
        /// <returns>True if the code is valid, otherwise false</returns>
        public static bool IsValid(int code)
        {
            // Both tables are filled through Add, so a duplicate key in either would throw during
            // type initialization and make every member of this class fail. Only the listed
            // numbers are keys, and ranges named in the table comments are not expanded: 170 is
            // valid but 171 is not. Code 0 is a key, so a default int counts as valid.
            return agencies.ContainsKey(code);
        }


        /// <summary>
        /// Enquires whether <paramref name="code"/> is a valid IHO Agency code
        /// </summary>
        /// <param name="code">Numeric code to query</param>
        /// <returns>True if the code is a valid and belongs to an IHO member, otherwise false</returns>
        public static bool IsIHO(int code)
        {
            // Only the smaller IHO table is checked, so a code can pass IsValid and still fail
            // here. Nothing writes to either table after initialization, so concurrent readers
            // need no locking.
            return ihoAgencies.ContainsKey(code);
        }


        /// <summary>
        /// Enquires whether <paramref name="code"/> maybe a valid IHO Agency code
        /// </summary>
        /// <param name="code">Numeric code to query</param>
        /// <returns>True if the code is maybe valid, otherwise false</returns>
        public static bool IsValid(string code)
        {
            // The values are scanned one by one and compared case-sensitively, so "GB" passes and
            // "gb" does not. A null code returns false rather than throwing. A match means only
            // that some numeric code maps to this string.
            return agencies.ContainsValue(code);
        }


        /// <summary>
        /// Returns the IHO Agency code as a string
        /// </summary>
        /// <param name="code">Numeric code to query</param>
        /// <returns>String representation of code</returns>
        public static string AsString(int code)
        {
            // Unknown codes give "??" rather than null. "??" is not a value in the table, so
            // passing the result back to IsValid(string) returns false.
            if (!agencies.TryGetValue(code, out string c))
                c = "??";

            return c;
        }


        /// <summary>
        /// The values are taken from table 14.2 in S57 App B part 1.
        /// </summary>
        static Dictionary<int, string> agencies = new Dictionary<int, string>
        {
            {    610, "DZ" },    //Algeria
            {      1, "AR" },    //Argentina
            {     10, "AU" },    //Australia
            {     11, "AN" },    //Australian Hydrographic Office (AHO)
            {     20, "BH" },    //Bahrain
            {    660, "BD" },    //Bangladesh
            {     30, "BE" },    //Belgium
            {     40, "BR" },    //Brazil
            {    710, "BN" },    //Brunei
            {    715, "B2" },    //B2
            {    740, "CM" },    //Cameroon
            {     50, "CA" },    //Canada
            {     51, "C4" },    //Canadian Hydrographic Service - Laurentian Region (DFO)
            {     60, "CL" },    //Chile
            {     70, "CN" },    //China
            {     71, "C1" },    //Marine Scientific Investigations
            {     72, "C2" },    //Hydrographic Department of the Chinese People's Liberation Army Navy
            {     73, "C3" },    //China Maritime Safety Administration
            {    760, "CO" },    //Colombia
            {    590, "CD" },    //Democratic Republic of Congo
            {     80, "HR" },    //Croatia
            {     90, "CU" },    //Cuba
            {    100, "CY" },    //Cyprus
            {    110, "DK" },    //Denmark
            {    120, "DO" },    //Dominican Republic
            {    130, "EC" },    //Ecuador
            {    140, "EG" },    //Egypt
            {    870, "EE" },    //Estonia
            {    150, "FJ" },    //Fiji
            {    160, "FI" },    //Finland
            {    170, "FR" },    //France IDs 170,171,172,173,174,175,176,177,178,179
            {    905, "GE" },    //Georgia??
            {    180, "DE" },    //Germany
            {    190, "GR" },    //Greece
            {    200, "GT" },    //Guatemala
            {    201, "G1" },    //G1
            {    950, "GY" },    //Guyana
            {    210, "IS" },    //Iceland
            {    220, "IN" },    //India
            {    221, "I7" },    //Indian Naval Hydrographic Department
            {    230, "ID" },    //Indonesia
            {    990, "IE" },    //Ireland
            {    240, "IR" },    //Iran
            {    250, "IT" },    //Italy
            {   1010, "JM" },    //Jamaica
            {    260, "JP" },    //Japan
            {    270, "KP" },    //Korea, North (Democratic People's Rep of)
            {    280, "KR" },    //Korea, South (Republic of)
            {   1050, "KW" },    //Kuwait
            {   1060, "LV" },    //Latvia
            {    290, "MY" },    //Malaysia
            {   1140, "MT" },    //Malta
            {   1170, "MU" },    //Mauritius
            {   1180, "MX" },    //Mexico
            {    300, "MC" },    //Monaco
            {   1226, "M1" },    //M1
            {   1225, "ME" },    //Montenegro
            {   1200, "MA" },    //Morocco
            {   1210, "MZ" },    //Mozambique
            {   1220, "MM" },    //Maritime Safety Committee of Myanmar
            {    310, "NL" },    //Netherlands
            {    320, "NZ" },    //New Zealand
            {    321, "N3" },    //Land Information New Zealand (LINZ)
            {    330, "NG" },    //Nigeria
            {    340, "NO" },    //Norway
            {    341, "N1" },    //Royal Norwegian Navy
            {    342, "N2" },    //Fisheries and Marine Research Dept
            {    350, "OM" },    //Oman
            {    360, "PK" },    //Pakistan
            {    370, "PG" },    //Papua New Guinea
            {    380, "PE" },    //Peru
            {    390, "PH" },    //Philippines
            {    400, "PL" },    //Poland IDs 400,401,402,403,404,405,406,407
            {    401, "P1" },    //Maritime Rescue and Safety Centre, Cz?stochowa
            {    410, "PT" },    //Portugal
            {   1290, "QA" },    //Qatar
            {   1300, "RO" },    //Romania
            {    420, "RU" },    //Russian Federation IDs 420,421,422,423,424,425
            {    425, "R1" },    //RU_Russian Federation Naval Hydrographic Department (SSiGNO)
            {   1360, "SA" },    //Saudi Arabia
            {   1365, "S1" },    //Saudi Ports Authority (Mawani)
            {    580, "RS" },    //Serbia
            {   1380, "SC" },    //Seychelles
            {    430, "SG" },    //Singapore
            {   1400, "SI" },    //Slovenia
            {    440, "ZA" },    //South Africa IDs 440,441,442,443,444,445,446,447,448,449
            {    450, "ES" },    //Spain
            {    460, "LK" },    //Sri Lanka
            {    470, "SR" },    //Suriname
            {    480, "SE" },    //Sweden
            {    490, "SY" },    //Syria
            {    500, "TH" },    //Thailand
            {    505, "TO" },    //Tonga
            {    510, "TT" },    //Trinidad and Tobago
            {   1470, "TN" },    //Tunisia
            {    520, "TR" },    //Turkey
            {    540, "GB" },    //United Kingdom
            {   1490, "UA" },    //Ukraine
            {    530, "AE" },    //United Arab Emirates
            {    560, "UY" },    //Uruguay
            {    550, "US" },    //United States IDs 550,551,552,553,554,555,556,557,558,559
            {    551, "U1" },    //U1_Office of Coast Survey, NOAA, USA
            {    552, "U2" },    //U2_Army Corps of Engineers, USA
            {    553, "U3" },    //U3_US Coast Guard, USA
            {    570, "VE" },    //Venezuela
            {   1510, "VN" },    //Vietnam
            {   1511, "V1" },    //V1
            {   1512, "V2" },    //V2
            {   1810, "AA" },
            {   2010, "MS" },
            {   2040, "EA" },    //EA
            {    600, "AL" },    //Albania
            {    620, "AO" },    //Angola
            {    625, "AI" },    //Anguilla
            {    630, "AG" },    //Antigua and Barbuda
            {    640, "AW" },    //Aruba
            {    645, "AZ" },    //Azerbaijan
            {    650, "BS" },    //Bahamas
            {    670, "BB" },    //Barbados
            {    680, "BZ" },    //Belize
            {    690, "BJ" },    //Benin
            {    695, "BM" },    //Bermuda (Overseas Territory of UK)
            {    700, "BO" },    //Bolivia
            {    705, "VG" },    //British Virgin Islands (Overseas Territory of UK)
            {    730, "KH" },    //Cambodia
            {    750, "CV" },    //Cape Verde
            {    770, "KM" },    //Comoros
            {    780, "CG" },    //Congo
            {    790, "CK" },    //Cook Islands (NZ)
            {    800, "CR" },    //Costa Rica
            {    810, "CI" },    //Cote d'Ivoire
            {    820, "DJ" },    //Djibouti
            {    830, "DM" },    //Dominica
            {    840, "SV" },    //El Salvador
            {    850, "GQ" },    //Equatorial Guinea
            {    860, "ER" },    //Eritrea
            {    880, "ET" },    //Ethiopia
            {    890, "GA" },    //Gabon
            {    900, "GM" },    //Gambia (State of)
            {    910, "GH" },    //Ghana
            {    920, "GD" },    //Grenada
            {    930, "GN" },    //Guinea
            {    940, "GW" },    //Guinea Bissau
            {    960, "HT" },    //Haiti
            {    970, "HN" },    //Honduras
            {    980, "IQ" },    //Iraq
            {   1000, "IL" },    //Israel
            {   1001, "I1" },    //Israel Navy
            {   1002, "I2" },    //Marine & Coastal Dev. Authority
            {   1020, "JO" },    //Jordan
            {   1030, "KE" },    //Kenya
            {   1040, "KI" },    //Kiribati
            {   1070, "LB" },    //Lebanon
            {   1080, "LR" },    //Liberia
            {   1090, "LY" },    //Libyan Arab Jamahiriya
            {   1100, "LT" },    //Lithuania
            {   1110, "MG" },    //Madagascar
            {   1120, "MW" },    //Malawi
            {   1121, "M2" },    //M2
            {   1130, "MV" },    //Maldives
            {   1150, "MH" },    //Marshall Islands
            {   1160, "MR" },    //Mauritania
            {   1190, "FM" },    //Micronesia, Federated States of
            {   1197, "M3" },    //M3
            {   1230, "NA" },    //Namibia
            {   1240, "NR" },    //Nauru
            {   1250, "NI" },    //Nicaragua
            {   1255, "NU" },    //Niue
            {   1260, "PW" },    //Palau
            {   1270, "PA" },    //Panama
            {   1280, "PY" },    //Paraguay
            {   1310, "KN" },    //Saint Kitts and Nevis
            {   1320, "LC" },    //Saint Lucia
            {   1330, "VC" },    //Saint Vincent and the Grenadines
            {   1340, "WS" },    //Samoa
            {   1350, "ST" },    //Sao Tome and Principe
            {   1370, "SN" },    //Senegal
            {   1390, "SL" },    //Sierra Leone
            {   1410, "SB" },    //Solomon Islands
            {   1420, "SO" },    //Somalia
            {   1430, "SD" },    //Sudan
            {   1440, "TZ" },    //Tanzania, United Rep of TZ
            {   1441, "T1" },    //T1
            {    755, "KY" },    //Cayman Islands
            {   1450, "TG" },    //Togo
            {   1460, "TK" },    //Tokelau
            {   1475, "TC" },    //Turks & Caicos Is (Island Territory of UK)
            {   1480, "TV" },    //Tuvalu
            {   1485, "UG" },    //Uganda
            {   1520, "YE" },    //Yemen
            {  16203, "3R" },
            {  36363, "8T" },
            {  20316, "4S" },
            {  15163, "3B" },
            {  16038, "3Z" },
            {  27242, "6A" },
            {  23130, "5A" },
            {   7453, "1D" },
            {   1600, "QM" },
            {   6682, "1A" },
            {  19018, "4A" },
            {  44444, "5S" },
            {  36376, "8E" },
            {  32328, "7U" },
            {   7980, "1S" },
            {  31354, "7A" },
            {  10794, "2A" },
            {  14906, "3A" },
            {  19275, "4B" },
            {   3817, "0M" },
            {  24181, "5B" },
            {  11051, "2B" },
            {  20323, "4Z" },
            {  27499, "6B" },
            {   7968, "1G" },
            {  20306, "4I" },
            {   7196, "1C" },
            {  20318, "4U" },
            {  32652, "7S" },
            {   7974, "1M" },
            {  11973, "2G" },
            {  32298, "7J" },
            {  40092, "9C" },
            {  39578, "9A" },
            {   1620, "QO" },
            {  15420, "3C" },
            {  23644, "5C" },
            {  44445, "6E" },
            {  44446, "2L" },
            {  42003, "4D" },
            {  42007, "8W" },
            {  15934, "3E" },
            {   1640, "QQ" },
            {  12055, "2H" },
            {  12097, "2X" },
            {   7982, "1U" },
            {  20046, "4E" },
            {  11822, "2E" },
            {   1650, "QR" },
            {   1660, "QS" },
            {  24418, "5I" },
            {  20320, "4W" },
            {   1680, "QU" },
            {  16191, "3F" },
            {   1670, "QT" },
            {   7967, "1F" },
            {  16035, "3D" },
            {  20122, "4G" },
            {  42013, "4H" },
            {  27756, "6C" },
            {  40865, "9H" },
            {  12061, "2N" },
            {  28266, "6W" },
            {  24422, "5M" },
            {  16193, "3H" },
            {  16194, "3I" },
            {   1630, "QP" },
            {  11308, "2C" },
            {  42014, "7N" },
            {  12056, "2I" },
            {   1850, "XK" },
            {   1700, "QW" },
            {   1710, "QX" },
            {   1720, "QY" },
            {   1730, "QZ" },
            {   1690, "QV" },
            {   1750, "XB" },
            {   1740, "XA" },
            {   2030, "IC" },
            {   1760, "XC" },
            {   1770, "XD" },
            {   1780, "XE" },
            {   1790, "XF" },
            {   1800, "XG" },
            {   1820, "XH" },
            {   1830, "XI" },
            {   1840, "XJ" },
            {   1860, "XL" },
            {   1610, "QN" },
            {   1870, "XM" },
            {   1880, "XN" },
            {   1890, "XO" },
            {   1900, "XP" },
            {   7987, "1Z" },
            {  12084, "2K" },
            {   7972, "1K" },
            {  35466, "8A" },
            {  12099, "2Z" },
            {   7973, "1L" },
            {  32264, "7L" },
            {  42008, "M8" },
            {  12060, "2M" },
            {  42000, "6D" },
            {  32320, "7M" },
            {  20315, "4R" },
            {  20311, "4N" },
            {  39624, "9D" },
            {   7975, "1N" },
            {  42010, "5V" },
            {   7970, "1I" },
            {   7971, "1J" },
            {  28233, "6N" },
            {  24423, "5N" },
            {  40883, "9Z" },
            {   7985, "1X" },
            {  32655, "7V" },
            {  16200, "3O" },
            {  42011, "4O" },
            {   7976, "1O" },
            {   1910, "XQ" },
            {  20317, "4T" },
            {   3878, "0S" },
            {   7969, "1H" },
            {   1920, "XR" },
            {  28243, "6P" },
            {  42001, "6G" },
            {  16201, "3P" },
            {  32323, "7P" },
            {  32641, "7H" },
            {  12063, "2P" },
            {  42012, "8V" },
            {   7977, "1P" },
            {  12065, "2R" },
            {   2020, "PM" },
            {  16012, "4P" },
            {   7978, "1Q" },
            {   1930, "XS" },
            {  19532, "4C" },
            {   7979, "1R" },
            {  24158, "5E" },
            {  24425, "5P" },
            {  16204, "3S" },
            {   1940, "XT" },
            {  24168, "5Z" },
            {  35980, "8C" },
            {  42009, "9W" },
            {  31868, "7C" },
            {  20127, "4L" },
            {  40876, "9S" },
            {  12079, "2S" },
            {  24427, "5R" },
            {  11565, "2D" },
            {  42005, "6T" },
            {  24455, "5T" },
            {   7986, "1Y" },
            {  32653, "7T" },
            {  42006, "2O" },
            {   7710, "1E" },
            {  42002, "9E" },
            {  32651, "7R" },
            {   1950, "XU" },
            {  42004, "6S" },
            {  12095, "2V" },
            {   7983, "1V" },
            {  16207, "3V" },
            {  12093, "2T" },
            {  40877, "9T" },
            {  16205, "3T" },
            {  16199, "3N" },
            {  28542, "6U" },
            {   7981, "1T" },
            {      0, "1B" },
            {  12094, "2U" },
            {  24430, "5U" },
            {   1970, "XW" },
            {  16206, "3U" },
            {  12096, "2W" },
            {  43456, "6V" },
            {  20319, "4V" },
            {   7984, "1W" },
            {  24203, "5X" },
            {  24432, "5W" },
            {  16208, "3W" },
            {  32656, "7W" },
            {   1960, "XV" }
        };


        /// <summary>
        /// From IHO S-23
        /// </summary>
        static Dictionary<int, string> ihoAgencies = new Dictionary<int, string>
        {
            {    610, "DZ" },    //Algeria
            {      1, "AR" },    //Argentina
            {     10, "AU" },    //Australia
            {     11, "AN" },    //Australian Hydrographic Office (AHO)
            {     20, "BH" },    //Bahrain
            {    660, "BD" },    //Bangladesh
            {     30, "BE" },    //Belgium
            {     40, "BR" },    //Brazil
            {    710, "BN" },    //Brunei
            {    715, "B2" },    //B2
            {    740, "CM" },    //Cameroon
            {     50, "CA" },    //Canada
            {     51, "C4" },    //Canadian Hydrographic Service - Laurentian Region (DFO)
            {     60, "CL" },    //Chile
            {     70, "CN" },    //China
            {     71, "C1" },    //Marine Scientific Investigations
            {     72, "C2" },    //Hydrographic Department of the Chinese People's Liberation Army Navy
            {     73, "C3" },    //China Maritime Safety Administration
            {    760, "CO" },    //Colombia
            {    590, "CD" },    //Democratic Republic of Congo
            {     80, "HR" },    //Croatia
            {     90, "CU" },    //Cuba
            {    100, "CY" },    //Cyprus
            {    110, "DK" },    //Denmark
            {    120, "DO" },    //Dominican Republic
            {    130, "EC" },    //Ecuador
            {    140, "EG" },    //Egypt
            {    870, "EE" },    //Estonia
            {    150, "FJ" },    //Fiji
            {    160, "FI" },    //Finland
            {    170, "FR" },    //France IDs 170,171,172,173,174,175,176,177,178,179
            {    905, "GE" },    //Georgia??
            {    180, "DE" },    //Germany
            {    190, "GR" },    //Greece
            {    200, "GT" },    //Guatemala
            {    201, "G1" },    //G1
            {    950, "GY" },    //Guyana
            {    210, "IS" },    //Iceland
            {    220, "IN" },    //India
            {    221, "I7" },    //Indian Naval Hydrographic Department
            {    230, "ID" },    //Indonesia
            {    990, "IE" },    //Ireland
            {    240, "IR" },    //Iran
            {    250, "IT" },    //Italy
            {   1010, "JM" },    //Jamaica
            {    260, "JP" },    //Japan
            {    270, "KP" },    //Korea, North (Democratic People's Rep of)
            {    280, "KR" },    //Korea, South (Republic of)
            {   1050, "KW" },    //Kuwait
            {   1060, "LV" },    //Latvia
            {    290, "MY" },    //Malaysia
            {   1140, "MT" },    //Malta
            {   1170, "MU" },    //Mauritius
            {   1180, "MX" },    //Mexico
            {    300, "MC" },    //Monaco
            {   1226, "M1" },    //M1
            {   1225, "ME" },    //Montenegro
            {   1200, "MA" },    //Morocco
            {   1210, "MZ" },    //Mozambique
            {   1220, "MM" },    //Maritime Safety Committee of Myanmar
            {    310, "NL" },    //Netherlands
            {    320, "NZ" },    //New Zealand
            {    321, "N3" },    //Land Information New Zealand (LINZ)
            {    330, "NG" },    //Nigeria
            {    340, "NO" },    //Norway
            {    341, "N1" },    //Royal Norwegian Navy
            {    342, "N2" },    //Fisheries and Marine Research Dept
            {    350, "OM" },    //Oman
            {    360, "PK" },    //Pakistan
            {    370, "PG" },    //Papua New Guinea
            {    380, "PE" },    //Peru
            {    390, "PH" },    //Philippines
            {    400, "PL" },    //Poland IDs 400,401,402,403,404,405,406,407
            {    401, "P1" },    //Maritime Rescue and Safety Centre, Czêstochowa
            {    410, "PT" },    //Portugal
            {   1290, "QA" },    //Qatar
            {   1300, "RO" },    //Romania
            {    420, "RU" },    //Russian Federation IDs 420,421,422,423,424,425
            {    425, "R1" },    //RU_Russian Federation Naval Hydrographic Department (SSiGNO)
            {   1360, "SA" },    //Saudi Arabia
            {   1365, "S1" },    //Saudi Ports Authority (Mawani)
            {    580, "RS" },    //Serbia
            {   1380, "SC" },    //Seychelles
            {    430, "SG" },    //Singapore
            {   1400, "SI" },    //Slovenia
            {    440, "ZA" },    //South Africa IDs 440,441,442,443,444,445,446,447,448,449
            {    450, "ES" },    //Spain
            {    460, "LK" },    //Sri Lanka
            {    470, "SR" },    //Suriname
            {    480, "SE" },    //Sweden
            {    490, "SY" },    //Syria
            {    500, "TH" },    //Thailand
            {    505, "TO" },    //Tonga
            {    510, "TT" },    //Trinidad and Tobago
            {   1470, "TN" },    //Tunisia
            {    520, "TR" },    //Turkey
            {    540, "GB" },    //United Kingdom
            {   1490, "UA" },    //Ukraine
            {    530, "AE" },    //United Arab Emirates
            {    560, "UY" },    //Uruguay
            {    550, "US" },    //United States IDs 550,551,552,553,554,555,556,557,558,559
            {    551, "U1" },    //U1_Office of Coast Survey, NOAA, USA
            {    552, "U2" },    //U2_Army Corps of Engineers, USA
            {    553, "U3" },    //U3_US Coast Guard, USA
            {    570, "VE" },    //Venezuela
            {   1510, "VN" },    //Vietnam
            {   1511, "V1" },    //V1
            {   1512, "V2" }     //V2
        };
    }
}
