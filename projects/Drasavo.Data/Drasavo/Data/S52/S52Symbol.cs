/*
 * Holds a fixed catalogue of symbol identifiers as public string constants, along with two static
 * lookups over them. Names uses reflection to collect the names of the public const fields the
 * first time it is read, and keeps that array in the private symbols field for later reads.
 * Description turns an identifier into readable text through the private descriptions dictionary.
 * When the dictionary has no entry, it returns the identifier itself. The two lookups share no
 * state, and they are keyed differently: Names yields field names, while Description is keyed by
 * string values, and the two differ for a few constants such as AISATN02OFF, whose value is
 * "AISATN02-OFF".
 */
using System.Collections.Generic;
using System.Linq;

namespace Drasavo.Data.S52
{
    /// <summary>
    /// Every member is static or const, so nothing depends on an instance; members are reached
    /// through the type name, as in S52Symbol.Description(S52Symbol.CHINFO08).
    /// </summary>
    public class S52Symbol
    {
        /// <summary>
        /// Yields field names, not constant values, so where the two differ (AISATN02OFF against
        /// "AISATN02-OFF", or ATON_LOST against its longer value) the sequence holds the name.
        /// Every read after the first returns the same cached array, so the list reflects only the
        /// constants compiled into this type and does not change at run time.
        /// </summary>
        public static IEnumerable<string> Names
        {
            get
            {
                // A zero-length array marks the cache as not yet built, so with the constants
                // below the first read builds a non-empty array and later reads go straight to the
                // return. No lock guards this check, so two threads reading together for the first
                // time may each build an array; each gets a full result and the last assignment is
                // kept.
                if (symbols.Length == 0)
                {
                    // BindingFlags.Static | Public limits the scan to public static fields, which
                    // leaves out the private symbols and descriptions fields. IsLiteral is true
                    // only for const fields and IsInitOnly only for readonly ones, so the filter
                    // keeps exactly the const declarations: a public static readonly field would
                    // not be listed, while a public const of any type, string or not, would be.
                    // The array keeps the order in which reflection returns the fields, and
                    // reflection does not promise declaration order.
                    symbols = typeof(S52Symbol)
                        .GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                        .Where(f => f.IsLiteral && !f.IsInitOnly)
                        .Select(f => f.Name)
                        .ToArray();
                }
                // ToArray above has already run the query, so enumerating the returned
                // IEnumerable<string> does no further reflection.
                return symbols;
            }
        }
        /// <summary>
        /// Cache behind Names. Its static initializer runs before any static member of the class is
        /// first used, so the getter never sees null; the empty array is the "not built" state
        /// tested in the getter.
        /// </summary>
        private static string[] symbols = new string[0];

        /// <summary>
        /// Returns stored text for an identifier, or the identifier unchanged when none is stored.
        /// Lookup uses the dictionary's default case-sensitive ordinal comparer:
        /// Description("CHINFO08") gives "Information Note", Description("BOYCAR01") gives
        /// "BOYCAR01" and Description("chinfo08") gives "chinfo08". A null argument makes
        /// TryGetValue throw ArgumentNullException, and an empty string finds no key and comes back
        /// as an empty string.
        /// </summary>
        public static string Description(string symbolName)
        {
            string description;
            // TryGetValue does a single hash lookup and sets description to null on a miss, which
            // the branch below then overwrites.
            if (!descriptions.TryGetValue(symbolName, out description))
            {
                // On a miss the input is echoed back, so any non-null argument yields a non-null
                // string; only the four keys in descriptions produce a different result.
                description = symbolName;
            }
            return description;
        }
        /// <summary>
        /// Each constant below is a compile-time literal, and C# copies const values into every
        /// assembly that references them, so a changed value only takes effect there once those
        /// assemblies are rebuilt. For most entries the value equals the field name, so for those
        /// entries Names and the values are interchangeable.
        /// </summary>
        public const string ACHARE02 = "ACHARE02";
        public const string ACHARE51 = "ACHARE51";
        public const string ACHBRT07 = "ACHBRT07";
        public const string ACHRES51 = "ACHRES51";
        public const string ACHRES61 = "ACHRES61";
        public const string ACHRES71 = "ACHRES71";
        public const string AIRARE02 = "AIRARE02";
        public const string AISATN01 = "AISATN01";
        public const string AISATN02 = "AISATN02";
        /// <summary>
        /// Unlike most entries, these values are longer than eight characters and not all of them
        /// end in digits. Nothing in this class depends on that shape, and both lookups treat every
        /// value as an opaque string.
        /// </summary>
        public const string AISATNMOB = "AISATNMOB";
        public const string AISATNMOBVIR = "AISATNMOBVIR";
        public const string AISATNMOBNOHEAD = "AISATNMOBNOHEAD";
        public const string AISATNMOBNOHEADVIR = "AISATNMOBNOHEADVIR";
        public const string AISATNMOB01 = "AISATNMOB01";
        public const string AISATNMOB02 = "AISATNMOB02";
        public const string AISATNMOB03 = "AISATNMOB03";
        public const string AISATNMOB04 = "AISATNMOB04";
        public const string AISATNMOB05 = "AISATNMOB05";
        public const string AISATNMOBDIRARROW = "AISATNMOBDIRARROW";
        public const string AISATNMOBWRECK = "AISATNMOBWRECK";
        /// <summary>
        /// The value holds a '-', which an identifier cannot contain, so the field name drops it:
        /// S52Symbol.AISATN02OFF equals "AISATN02-OFF", while Names lists "AISATN02OFF". A name
        /// taken from Names therefore does not match this value in any lookup keyed by values.
        /// </summary>
        public const string AISATN02OFF = "AISATN02-OFF";
        public const string AISATN02V = "AISATN02V";
        /// <summary>
        /// The same split as AISATN02OFF: the value is "AISATN02V-OFF" and the field name is
        /// AISATN02VOFF.
        /// </summary>
        public const string AISATN02VOFF = "AISATN02V-OFF";
        public const string AISDGR01 = "AISDGR01";
        public const string AISDGR02 = "AISDGR02";
        public const string AISLST01 = "AISLST01";
        public const string AISLST02 = "AISLST02";
        public const string AISSEL01 = "AISSEL01";
        public const string AISSLP01 = "AISSLP01";
        public const string AISSLP02 = "AISSLP02";
        /// <summary>
        /// An underscore is legal in an identifier, so the field name and the value are both
        /// "AISSLP02_NODATA", and Names agrees with the value.
        /// </summary>
        public const string AISSLP02_NODATA = "AISSLP02_NODATA";
        public const string AISTRN01 = "AISTRN01";
        public const string AISTRN02 = "AISTRN02";
        public const string AISTRN03 = "AISTRN03";
        public const string AISTRN04 = "AISTRN04";
        public const string AISTRN05 = "AISTRN05";
        public const string AISTRN06 = "AISTRN06";
        public const string AISTSO01 = "AISTSO01";
        public const string AISVES01 = "AISVES01";
        public const string AISVES02 = "AISVES02";
        /// <summary>
        /// The name and value match here, underscore included, as with AISSLP02_NODATA.
        /// </summary>
        public const string AISVES02_NODATA = "AISVES02_NODATA";
        public const string ARPATG01 = "ARPATG01";
        public const string ARPAQS01 = "ARPAQS01";
        public const string ARPAQS02 = "ARPAQS02";
        public const string ARPATG02 = "ARPATG02";
        public const string AISONE01 = "AISONE01";
        public const string ARPONE01 = "ARPONE01";
        public const string ARPONE02 = "ARPONE02";
        public const string ARPONE03 = "ARPONE03";
        public const string ARPONE04 = "ARPONE04";
        public const string AISSIX01 = "AISSIX01";
        public const string AISSIX02 = "AISSIX02";
        public const string ARPSIX01 = "ARPSIX01";
        public const string ARPSIX02 = "ARPSIX02";
        public const string ARPSIX03 = "ARPSIX03";
        public const string ARPSIX04 = "ARPSIX04";
        public const string BCNCAR01 = "BCNCAR01";
        public const string BCNCAR02 = "BCNCAR02";
        public const string BCNCAR03 = "BCNCAR03";
        public const string BCNCAR04 = "BCNCAR04";
        public const string BCNDEF13 = "BCNDEF13";
        public const string BCNGEN01 = "BCNGEN01";
        public const string BCNGEN03 = "BCNGEN03";
        public const string BCNISD21 = "BCNISD21";
        public const string BCNLAT15 = "BCNLAT15";
        public const string BCNLAT16 = "BCNLAT16";
        public const string BCNLAT21 = "BCNLAT21";
        public const string BCNLAT22 = "BCNLAT22";
        public const string BCNLTC01 = "BCNLTC01";
        public const string BCNSAW13 = "BCNSAW13";
        public const string BCNSAW21 = "BCNSAW21";
        public const string BCNSPP13 = "BCNSPP13";
        public const string BCNSPP21 = "BCNSPP21";
        public const string BCNSTK02 = "BCNSTK02";
        public const string BCNTOW01 = "BCNTOW01";
        public const string BLKADJ01 = "BLKADJ01";
        public const string BOYBAR01 = "BOYBAR01";
        public const string BOYCAN01 = "BOYCAN01";
        public const string BOYCAR01 = "BOYCAR01";
        public const string BOYCAR02 = "BOYCAR02";
        public const string BOYCAR03 = "BOYCAR03";
        public const string BOYCAR04 = "BOYCAR04";
        public const string BOYCON01 = "BOYCON01";
        public const string BOYDEF03 = "BOYDEF03";
        public const string BOYGEN03 = "BOYGEN03";
        public const string BOYINB01 = "BOYINB01";
        public const string BOYISD12 = "BOYISD12";
        public const string BOYLAT13 = "BOYLAT13";
        public const string BOYLAT14 = "BOYLAT14";
        public const string BOYLAT23 = "BOYLAT23";
        public const string BOYLAT24 = "BOYLAT24";
        public const string BOYMOR01 = "BOYMOR01";
        public const string BOYMOR03 = "BOYMOR03";
        public const string BOYMOR11 = "BOYMOR11";
        public const string BOYPIL01 = "BOYPIL01";
        public const string BOYSAW12 = "BOYSAW12";
        public const string BOYSPH01 = "BOYSPH01";
        public const string BOYSPP11 = "BOYSPP11";
        public const string BOYSPP15 = "BOYSPP15";
        public const string BOYSPP25 = "BOYSPP25";
        public const string BOYSPP35 = "BOYSPP35";
        public const string BOYSPR01 = "BOYSPR01";
        public const string BOYSUP01 = "BOYSUP01";
        public const string BOYSUP02 = "BOYSUP02";
        public const string BOYSUP03 = "BOYSUP03";
        public const string BRIDGE01 = "BRIDGE01";
        public const string BRTHNO01 = "BRTHNO01";
        public const string BUAARE02 = "BUAARE02";
        public const string BUIREL01 = "BUIREL01";
        public const string BUIREL04 = "BUIREL04";
        public const string BUIREL05 = "BUIREL05";
        public const string BUIREL13 = "BUIREL13";
        public const string BUIREL14 = "BUIREL14";
        public const string BUIREL15 = "BUIREL15";
        public const string BUISGL01 = "BUISGL01";
        public const string BUISGL11 = "BUISGL11";
        public const string CAIRNS01 = "CAIRNS01";
        public const string CAIRNS11 = "CAIRNS11";
        public const string CBLARE51 = "CBLARE51";
        public const string CGUSTA02 = "CGUSTA02";
        /// <summary>
        /// Entries such as this one and CHRVDEL1 end in a letter and digit rather than two digits;
        /// they are ordinary string constants, and Names picks them up the same way.
        /// </summary>
        public const string CHCRDEL1 = "CHCRDEL1";
        public const string CHCRID01 = "CHCRID01";
        public const string CHDATD01 = "CHDATD01";
        public const string CHIMNY01 = "CHIMNY01";
        public const string CHIMNY11 = "CHIMNY11";
        public const string CHINFO06 = "CHINFO06";
        public const string CHINFO07 = "CHINFO07";
        /// <summary>
        /// CHINFO08 and CHINFO09 are two of the four values with an entry in descriptions, so
        /// Description returns stored text for them; CHINFO06, 07, 10 and 11 have none and come
        /// back unchanged.
        /// </summary>
        public const string CHINFO08 = "CHINFO08";
        public const string CHINFO09 = "CHINFO09";
        public const string CHINFO10 = "CHINFO10";
        public const string CHINFO11 = "CHINFO11";
        public const string CHKSYM01 = "CHKSYM01";
        public const string CHRVDEL1 = "CHRVDEL1";
        public const string CHRVID01 = "CHRVID01";
        public const string CLRLIN01 = "CLRLIN01";
        public const string CRANES01 = "CRANES01";
        public const string CTNARE51 = "CTNARE51";
        public const string CTYARE51 = "CTYARE51";
        public const string CTYARE71 = "CTYARE71";
        public const string CURDEF01 = "CURDEF01";
        public const string CURENT01 = "CURENT01";
        public const string CURSRA01 = "CURSRA01";
        public const string CURSRA02 = "CURSRA02";
        public const string CURSRB01 = "CURSRB01";
        public const string CURSRB02 = "CURSRB02";
        public const string DANGER01 = "DANGER01";
        public const string DANGER02 = "DANGER02";
        public const string DANGER03 = "DANGER03";
        public const string DAYSQR01 = "DAYSQR01";
        public const string DAYSQR21 = "DAYSQR21";
        public const string DAYTRI01 = "DAYTRI01";
        public const string DAYTRI05 = "DAYTRI05";
        public const string DAYTRI21 = "DAYTRI21";
        public const string DAYTRI25 = "DAYTRI25";
        public const string DIRBOY01 = "DIRBOY01";
        public const string DIRBOYA1 = "DIRBOYA1";
        public const string DIRBOYB1 = "DIRBOYB1";
        public const string DISMAR03 = "DISMAR03";
        public const string DISMAR04 = "DISMAR04";
        /// <summary>
        /// DNGHILIT is another value keyed in descriptions, so Description("DNGHILIT") returns
        /// "Danger Highlight".
        /// </summary>
        public const string DNGHILIT = "DNGHILIT";
        public const string DOMES001 = "DOMES001";
        public const string DOMES011 = "DOMES011";
        public const string DRFSTA01 = "DRFSTA01";
        public const string DSHAER01 = "DSHAER01";
        public const string DSHAER11 = "DSHAER11";
        public const string DWRTPT51 = "DWRTPT51";
        public const string DWRUTE51 = "DWRUTE51";
        public const string EBBSTR01 = "EBBSTR01";
        public const string EBLVRM11 = "EBLVRM11";
        public const string ENTRES51 = "ENTRES51";
        public const string ENTRES61 = "ENTRES61";
        public const string ENTRES71 = "ENTRES71";
        public const string ERBLTIK1 = "ERBLTIK1";
        public const string ERBLTIK2 = "ERBLTIK2";
        public const string ESSARE01 = "ESSARE01";
        /// <summary>
        /// EVENTS03 has a descriptions entry but EVENTS02 does not, so of this pair only EVENTS03
        /// gets stored text from Description.
        /// </summary>
        public const string EVENTS02 = "EVENTS02";
        public const string EVENTS03 = "EVENTS03";
        public const string FAIRWY51 = "FAIRWY51";
        public const string FAIRWY52 = "FAIRWY52";
        public const string FLASTK01 = "FLASTK01";
        public const string FLASTK11 = "FLASTK11";
        public const string FLDSTR01 = "FLDSTR01";
        public const string FLGSTF01 = "FLGSTF01";
        public const string FLTHAZ02 = "FLTHAZ02";
        public const string FOGSIG01 = "FOGSIG01";
        public const string FORSTC01 = "FORSTC01";
        public const string FORSTC11 = "FORSTC11";
        public const string FOULGND1 = "FOULGND1";
        public const string FRYARE51 = "FRYARE51";
        public const string FRYARE52 = "FRYARE52";
        public const string FSHFAC02 = "FSHFAC02";
        public const string FSHFAC03 = "FSHFAC03";
        public const string FSHGRD01 = "FSHGRD01";
        public const string FSHHAV01 = "FSHHAV01";
        public const string FSHRES51 = "FSHRES51";
        public const string FSHRES61 = "FSHRES61";
        public const string FSHRES71 = "FSHRES71";
        public const string GATCON03 = "GATCON03";
        public const string GATCON04 = "GATCON04";
        public const string HILTOP01 = "HILTOP01";
        public const string HILTOP11 = "HILTOP11";
        public const string HRBFAC09 = "HRBFAC09";
        public const string HULKES01 = "HULKES01";
        public const string INFORM01 = "INFORM01";
        public const string INFARE51 = "INFARE51";
        public const string INDHLT01 = "INDHLT01";
        public const string ISODGR01 = "ISODGR01";
        public const string ITZARE51 = "ITZARE51";
        public const string LIGHTS11 = "LIGHTS11";
        public const string LIGHTS12 = "LIGHTS12";
        public const string LIGHTS13 = "LIGHTS13";
        public const string LIGHTS81 = "LIGHTS81";
        public const string LIGHTS82 = "LIGHTS82";
        public const string LITDEF11 = "LITDEF11";
        public const string LITFLT01 = "LITFLT01";
        public const string LITFLT02 = "LITFLT02";
        public const string LITVES01 = "LITVES01";
        public const string LITVES02 = "LITVES02";
        public const string LNDARE01 = "LNDARE01";
        public const string LOCMAG01 = "LOCMAG01";
        public const string LOCMAG51 = "LOCMAG51";
        public const string LOWACC01 = "LOWACC01";
        public const string MAGVAR01 = "MAGVAR01";
        public const string MAGVAR51 = "MAGVAR51";
        public const string MARCUL02 = "MARCUL02";
        public const string MONUMT02 = "MONUMT02";
        public const string MONUMT12 = "MONUMT12";
        public const string MORFAC03 = "MORFAC03";
        public const string MORFAC04 = "MORFAC04";
        public const string MSTCON04 = "MSTCON04";
        public const string MSTCON14 = "MSTCON14";
        public const string NEWOBJ01 = "NEWOBJ01";
        public const string NORTHAR1 = "NORTHAR1";
        public const string NOTBRD11 = "NOTBRD11";
        public const string OBSTRN01 = "OBSTRN01";
        public const string OBSTRN02 = "OBSTRN02";
        public const string OBSTRN03 = "OBSTRN03";
        public const string OBSTRN11 = "OBSTRN11";
        public const string OFSPLF01 = "OFSPLF01";
        public const string OSPONE02 = "OSPONE02";
        public const string OSPONE03 = "OSPONE03";
        public const string OSPSIX02 = "OSPSIX02";
        public const string OSPSIX03 = "OSPSIX03";
        public const string OWNSHP01 = "OWNSHP01";
        public const string OWNSHP02 = "OWNSHP02";
        public const string OWNSHP05 = "OWNSHP05";
        public const string PASTRK01 = "PASTRK01";
        public const string PASTRK02 = "PASTRK02";
        public const string PASTRK03 = "PASTRK03";
        public const string PASTRK04 = "PASTRK04";
        public const string PILBOP02 = "PILBOP02";
        public const string PILPNT02 = "PILPNT02";
        public const string PLNPOS01 = "PLNPOS01";
        public const string PLNPOS02 = "PLNPOS02";
        public const string PLNSPD03 = "PLNSPD03";
        public const string PLNSPD04 = "PLNSPD04";
        public const string POSGEN01 = "POSGEN01";
        public const string POSGEN03 = "POSGEN03";
        public const string POSGEN04 = "POSGEN04";
        public const string POSITN02 = "POSITN02";
        public const string POSITN03 = "POSITN03";
        public const string PRCARE12 = "PRCARE12";
        public const string PRCARE51 = "PRCARE51";
        public const string PRDINS02 = "PRDINS02";
        public const string PRICKE03 = "PRICKE03";
        public const string PRICKE04 = "PRICKE04";
        public const string PSSARE01 = "PSSARE01";
        public const string QUAPOS01 = "QUAPOS01";
        public const string QUARRY01 = "QUARRY01";
        public const string QUESMRK1 = "QUESMRK1";
        public const string RACNSP01 = "RACNSP01";
        public const string RADRFL03 = "RADRFL03";
        public const string RASCAN01 = "RASCAN01";
        public const string RASCAN11 = "RASCAN11";
        public const string RCLDEF01 = "RCLDEF01";
        public const string RCTLPT52 = "RCTLPT52";
        public const string RDOCAL02 = "RDOCAL02";
        public const string RDOCAL03 = "RDOCAL03";
        public const string RDOSTA02 = "RDOSTA02";
        public const string RECDEF51 = "RECDEF51";
        public const string RECTRC55 = "RECTRC55";
        public const string RECTRC56 = "RECTRC56";
        public const string RECTRC57 = "RECTRC57";
        public const string RECTRC58 = "RECTRC58";
        public const string REFPNT02 = "REFPNT02";
        public const string RETRFL01 = "RETRFL01";
        public const string RETRFL02 = "RETRFL02";
        public const string RFNERY01 = "RFNERY01";
        public const string RFNERY11 = "RFNERY11";
        public const string ROLROL01 = "ROLROL01";
        public const string RSCSTA02 = "RSCSTA02";
        public const string RSRDEF51 = "RSRDEF51";
        public const string RTLDEF51 = "RTLDEF51";
        public const string RTPBCN02 = "RTPBCN02";
        /// <summary>
        /// SAFCON00 through SAFCON99 form an unbroken run of one hundred constants with two-digit
        /// suffixes, and each value equals its field name. A string built from a number therefore
        /// matches a constant for n from 0 to 99: "SAFCON" + n.ToString("00") gives "SAFCON07" for
        /// n = 7. For n = 100 the same expression gives "SAFCON100", which matches no constant
        /// here.
        /// </summary>
        public const string SAFCON00 = "SAFCON00";
        public const string SAFCON01 = "SAFCON01";
        public const string SAFCON02 = "SAFCON02";
        public const string SAFCON03 = "SAFCON03";
        public const string SAFCON04 = "SAFCON04";
        public const string SAFCON05 = "SAFCON05";
        public const string SAFCON06 = "SAFCON06";
        public const string SAFCON07 = "SAFCON07";
        public const string SAFCON08 = "SAFCON08";
        public const string SAFCON09 = "SAFCON09";
        public const string SAFCON10 = "SAFCON10";
        public const string SAFCON11 = "SAFCON11";
        public const string SAFCON12 = "SAFCON12";
        public const string SAFCON13 = "SAFCON13";
        public const string SAFCON14 = "SAFCON14";
        public const string SAFCON15 = "SAFCON15";
        public const string SAFCON16 = "SAFCON16";
        public const string SAFCON17 = "SAFCON17";
        public const string SAFCON18 = "SAFCON18";
        public const string SAFCON19 = "SAFCON19";
        public const string SAFCON20 = "SAFCON20";
        public const string SAFCON21 = "SAFCON21";
        public const string SAFCON22 = "SAFCON22";
        public const string SAFCON23 = "SAFCON23";
        public const string SAFCON24 = "SAFCON24";
        public const string SAFCON25 = "SAFCON25";
        public const string SAFCON26 = "SAFCON26";
        public const string SAFCON27 = "SAFCON27";
        public const string SAFCON28 = "SAFCON28";
        public const string SAFCON29 = "SAFCON29";
        public const string SAFCON30 = "SAFCON30";
        public const string SAFCON31 = "SAFCON31";
        public const string SAFCON32 = "SAFCON32";
        public const string SAFCON33 = "SAFCON33";
        public const string SAFCON34 = "SAFCON34";
        public const string SAFCON35 = "SAFCON35";
        public const string SAFCON36 = "SAFCON36";
        public const string SAFCON37 = "SAFCON37";
        public const string SAFCON38 = "SAFCON38";
        public const string SAFCON39 = "SAFCON39";
        public const string SAFCON40 = "SAFCON40";
        public const string SAFCON41 = "SAFCON41";
        public const string SAFCON42 = "SAFCON42";
        public const string SAFCON43 = "SAFCON43";
        public const string SAFCON44 = "SAFCON44";
        public const string SAFCON45 = "SAFCON45";
        public const string SAFCON46 = "SAFCON46";
        public const string SAFCON47 = "SAFCON47";
        public const string SAFCON48 = "SAFCON48";
        public const string SAFCON49 = "SAFCON49";
        public const string SAFCON50 = "SAFCON50";
        public const string SAFCON51 = "SAFCON51";
        public const string SAFCON52 = "SAFCON52";
        public const string SAFCON53 = "SAFCON53";
        public const string SAFCON54 = "SAFCON54";
        public const string SAFCON55 = "SAFCON55";
        public const string SAFCON56 = "SAFCON56";
        public const string SAFCON57 = "SAFCON57";
        public const string SAFCON58 = "SAFCON58";
        public const string SAFCON59 = "SAFCON59";
        public const string SAFCON60 = "SAFCON60";
        public const string SAFCON61 = "SAFCON61";
        public const string SAFCON62 = "SAFCON62";
        public const string SAFCON63 = "SAFCON63";
        public const string SAFCON64 = "SAFCON64";
        public const string SAFCON65 = "SAFCON65";
        public const string SAFCON66 = "SAFCON66";
        public const string SAFCON67 = "SAFCON67";
        public const string SAFCON68 = "SAFCON68";
        public const string SAFCON69 = "SAFCON69";
        public const string SAFCON70 = "SAFCON70";
        public const string SAFCON71 = "SAFCON71";
        public const string SAFCON72 = "SAFCON72";
        public const string SAFCON73 = "SAFCON73";
        public const string SAFCON74 = "SAFCON74";
        public const string SAFCON75 = "SAFCON75";
        public const string SAFCON76 = "SAFCON76";
        public const string SAFCON77 = "SAFCON77";
        public const string SAFCON78 = "SAFCON78";
        public const string SAFCON79 = "SAFCON79";
        public const string SAFCON80 = "SAFCON80";
        public const string SAFCON81 = "SAFCON81";
        public const string SAFCON82 = "SAFCON82";
        public const string SAFCON83 = "SAFCON83";
        public const string SAFCON84 = "SAFCON84";
        public const string SAFCON85 = "SAFCON85";
        public const string SAFCON86 = "SAFCON86";
        public const string SAFCON87 = "SAFCON87";
        public const string SAFCON88 = "SAFCON88";
        public const string SAFCON89 = "SAFCON89";
        public const string SAFCON90 = "SAFCON90";
        public const string SAFCON91 = "SAFCON91";
        public const string SAFCON92 = "SAFCON92";
        public const string SAFCON93 = "SAFCON93";
        public const string SAFCON94 = "SAFCON94";
        public const string SAFCON95 = "SAFCON95";
        public const string SAFCON96 = "SAFCON96";
        public const string SAFCON97 = "SAFCON97";
        public const string SAFCON98 = "SAFCON98";
        public const string SAFCON99 = "SAFCON99";
        public const string SCALEB10 = "SCALEB10";
        public const string SCALEB11 = "SCALEB11";
        public const string SCLBDY51 = "SCLBDY51";
        public const string SILBUI01 = "SILBUI01";
        public const string SILBUI11 = "SILBUI11";
        public const string SISTAT02 = "SISTAT02";
        public const string SMCFAC02 = "SMCFAC02";
        public const string SNDWAV02 = "SNDWAV02";
        /// <summary>
        /// SOUNDG00 through SOUNDG59 run without gaps over sixty two-digit suffixes. After them
        /// come the letter-suffixed SOUNDGB1 and SOUNDGC2. A suffix formatted from a number above
        /// 59 names no constant in this run.
        /// </summary>
        public const string SOUNDG00 = "SOUNDG00";
        public const string SOUNDG01 = "SOUNDG01";
        public const string SOUNDG02 = "SOUNDG02";
        public const string SOUNDG03 = "SOUNDG03";
        public const string SOUNDG04 = "SOUNDG04";
        public const string SOUNDG05 = "SOUNDG05";
        public const string SOUNDG06 = "SOUNDG06";
        public const string SOUNDG07 = "SOUNDG07";
        public const string SOUNDG08 = "SOUNDG08";
        public const string SOUNDG09 = "SOUNDG09";
        public const string SOUNDG10 = "SOUNDG10";
        public const string SOUNDG11 = "SOUNDG11";
        public const string SOUNDG12 = "SOUNDG12";
        public const string SOUNDG13 = "SOUNDG13";
        public const string SOUNDG14 = "SOUNDG14";
        public const string SOUNDG15 = "SOUNDG15";
        public const string SOUNDG16 = "SOUNDG16";
        public const string SOUNDG17 = "SOUNDG17";
        public const string SOUNDG18 = "SOUNDG18";
        public const string SOUNDG19 = "SOUNDG19";
        public const string SOUNDG20 = "SOUNDG20";
        public const string SOUNDG21 = "SOUNDG21";
        public const string SOUNDG22 = "SOUNDG22";
        public const string SOUNDG23 = "SOUNDG23";
        public const string SOUNDG24 = "SOUNDG24";
        public const string SOUNDG25 = "SOUNDG25";
        public const string SOUNDG26 = "SOUNDG26";
        public const string SOUNDG27 = "SOUNDG27";
        public const string SOUNDG28 = "SOUNDG28";
        public const string SOUNDG29 = "SOUNDG29";
        public const string SOUNDG30 = "SOUNDG30";
        public const string SOUNDG31 = "SOUNDG31";
        public const string SOUNDG32 = "SOUNDG32";
        public const string SOUNDG33 = "SOUNDG33";
        public const string SOUNDG34 = "SOUNDG34";
        public const string SOUNDG35 = "SOUNDG35";
        public const string SOUNDG36 = "SOUNDG36";
        public const string SOUNDG37 = "SOUNDG37";
        public const string SOUNDG38 = "SOUNDG38";
        public const string SOUNDG39 = "SOUNDG39";
        public const string SOUNDG40 = "SOUNDG40";
        public const string SOUNDG41 = "SOUNDG41";
        public const string SOUNDG42 = "SOUNDG42";
        public const string SOUNDG43 = "SOUNDG43";
        public const string SOUNDG44 = "SOUNDG44";
        public const string SOUNDG45 = "SOUNDG45";
        public const string SOUNDG46 = "SOUNDG46";
        public const string SOUNDG47 = "SOUNDG47";
        public const string SOUNDG48 = "SOUNDG48";
        public const string SOUNDG49 = "SOUNDG49";
        public const string SOUNDG50 = "SOUNDG50";
        public const string SOUNDG51 = "SOUNDG51";
        public const string SOUNDG52 = "SOUNDG52";
        public const string SOUNDG53 = "SOUNDG53";
        public const string SOUNDG54 = "SOUNDG54";
        public const string SOUNDG55 = "SOUNDG55";
        public const string SOUNDG56 = "SOUNDG56";
        public const string SOUNDG57 = "SOUNDG57";
        public const string SOUNDG58 = "SOUNDG58";
        public const string SOUNDG59 = "SOUNDG59";
        /// <summary>
        /// Letter-and-digit suffixes sit outside the numbered run above, so formatting a number
        /// into the two-digit pattern never produces them.
        /// </summary>
        public const string SOUNDGB1 = "SOUNDGB1";
        public const string SOUNDGC2 = "SOUNDGC2";
        /// <summary>
        /// A second numbered run with the same range as SOUNDG00 to SOUNDG59, again followed after
        /// SOUNDS59 by letter-suffixed entries.
        /// </summary>
        public const string SOUNDS00 = "SOUNDS00";
        public const string SOUNDS01 = "SOUNDS01";
        public const string SOUNDS02 = "SOUNDS02";
        public const string SOUNDS03 = "SOUNDS03";
        public const string SOUNDS04 = "SOUNDS04";
        public const string SOUNDS05 = "SOUNDS05";
        public const string SOUNDS06 = "SOUNDS06";
        public const string SOUNDS07 = "SOUNDS07";
        public const string SOUNDS08 = "SOUNDS08";
        public const string SOUNDS09 = "SOUNDS09";
        public const string SOUNDS10 = "SOUNDS10";
        public const string SOUNDS11 = "SOUNDS11";
        public const string SOUNDS12 = "SOUNDS12";
        public const string SOUNDS13 = "SOUNDS13";
        public const string SOUNDS14 = "SOUNDS14";
        public const string SOUNDS15 = "SOUNDS15";
        public const string SOUNDS16 = "SOUNDS16";
        public const string SOUNDS17 = "SOUNDS17";
        public const string SOUNDS18 = "SOUNDS18";
        public const string SOUNDS19 = "SOUNDS19";
        public const string SOUNDS20 = "SOUNDS20";
        public const string SOUNDS21 = "SOUNDS21";
        public const string SOUNDS22 = "SOUNDS22";
        public const string SOUNDS23 = "SOUNDS23";
        public const string SOUNDS24 = "SOUNDS24";
        public const string SOUNDS25 = "SOUNDS25";
        public const string SOUNDS26 = "SOUNDS26";
        public const string SOUNDS27 = "SOUNDS27";
        public const string SOUNDS28 = "SOUNDS28";
        public const string SOUNDS29 = "SOUNDS29";
        public const string SOUNDS30 = "SOUNDS30";
        public const string SOUNDS31 = "SOUNDS31";
        public const string SOUNDS32 = "SOUNDS32";
        public const string SOUNDS33 = "SOUNDS33";
        public const string SOUNDS34 = "SOUNDS34";
        public const string SOUNDS35 = "SOUNDS35";
        public const string SOUNDS36 = "SOUNDS36";
        public const string SOUNDS37 = "SOUNDS37";
        public const string SOUNDS38 = "SOUNDS38";
        public const string SOUNDS39 = "SOUNDS39";
        public const string SOUNDS40 = "SOUNDS40";
        public const string SOUNDS41 = "SOUNDS41";
        public const string SOUNDS42 = "SOUNDS42";
        public const string SOUNDS43 = "SOUNDS43";
        public const string SOUNDS44 = "SOUNDS44";
        public const string SOUNDS45 = "SOUNDS45";
        public const string SOUNDS46 = "SOUNDS46";
        public const string SOUNDS47 = "SOUNDS47";
        public const string SOUNDS48 = "SOUNDS48";
        public const string SOUNDS49 = "SOUNDS49";
        public const string SOUNDS50 = "SOUNDS50";
        public const string SOUNDS51 = "SOUNDS51";
        public const string SOUNDS52 = "SOUNDS52";
        public const string SOUNDS53 = "SOUNDS53";
        public const string SOUNDS54 = "SOUNDS54";
        public const string SOUNDS55 = "SOUNDS55";
        public const string SOUNDS56 = "SOUNDS56";
        public const string SOUNDS57 = "SOUNDS57";
        public const string SOUNDS58 = "SOUNDS58";
        public const string SOUNDS59 = "SOUNDS59";
        public const string SOUNDSA1 = "SOUNDSA1";
        public const string SOUNDSB1 = "SOUNDSB1";
        public const string SOUNDSC2 = "SOUNDSC2";
        public const string SPRING02 = "SPRING02";
        public const string SWPARE51 = "SWPARE51";
        public const string TIDCUR01 = "TIDCUR01";
        public const string TIDCUR02 = "TIDCUR02";
        public const string TIDCUR03 = "TIDCUR03";
        public const string TIDCUR04 = "TIDCUR04";
        public const string TIDCUR05 = "TIDCUR05";
        public const string TIDEHT01 = "TIDEHT01";
        public const string TIDSTR01 = "TIDSTR01";
        public const string TMARDEF1 = "TMARDEF1";
        public const string TMARDEF2 = "TMARDEF2";
        public const string TMBYRD01 = "TMBYRD01";
        public const string TNKCON02 = "TNKCON02";
        public const string TNKCON12 = "TNKCON12";
        public const string TNKFRM01 = "TNKFRM01";
        public const string TNKFRM11 = "TNKFRM11";
        /// <summary>
        /// The TOPMAR suffixes skip numbers (there is no TOPMAR01, 03 or 09, for example). Unlike
        /// the SAFCON run, a name built from an arbitrary number can therefore match no constant,
        /// and Description would simply echo such a string back.
        /// </summary>
        public const string TOPMAR02 = "TOPMAR02";
        public const string TOPMAR04 = "TOPMAR04";
        public const string TOPMAR05 = "TOPMAR05";
        public const string TOPMAR06 = "TOPMAR06";
        public const string TOPMAR07 = "TOPMAR07";
        public const string TOPMAR08 = "TOPMAR08";
        public const string TOPMAR10 = "TOPMAR10";
        public const string TOPMAR12 = "TOPMAR12";
        public const string TOPMAR13 = "TOPMAR13";
        public const string TOPMAR14 = "TOPMAR14";
        public const string TOPMAR16 = "TOPMAR16";
        public const string TOPMAR17 = "TOPMAR17";
        public const string TOPMAR18 = "TOPMAR18";
        public const string TOPMAR22 = "TOPMAR22";
        public const string TOPMAR24 = "TOPMAR24";
        public const string TOPMAR25 = "TOPMAR25";
        public const string TOPMAR26 = "TOPMAR26";
        public const string TOPMAR27 = "TOPMAR27";
        public const string TOPMAR28 = "TOPMAR28";
        public const string TOPMAR30 = "TOPMAR30";
        public const string TOPMAR32 = "TOPMAR32";
        public const string TOPMAR33 = "TOPMAR33";
        public const string TOPMAR34 = "TOPMAR34";
        public const string TOPMAR36 = "TOPMAR36";
        public const string TOPMAR65 = "TOPMAR65";
        public const string TOPMAR85 = "TOPMAR85";
        public const string TOPMAR86 = "TOPMAR86";
        public const string TOPMAR87 = "TOPMAR87";
        public const string TOPMAR88 = "TOPMAR88";
        public const string TOPMAR89 = "TOPMAR89";
        public const string TOWERS01 = "TOWERS01";
        public const string TOWERS02 = "TOWERS02";
        public const string TOWERS03 = "TOWERS03";
        public const string TOWERS05 = "TOWERS05";
        public const string TOWERS12 = "TOWERS12";
        public const string TOWERS15 = "TOWERS15";
        public const string TREPNT04 = "TREPNT04";
        public const string TREPNT05 = "TREPNT05";
        public const string TSLDEF51 = "TSLDEF51";
        public const string TSSCRS51 = "TSSCRS51";
        public const string TSSLPT51 = "TSSLPT51";
        public const string TSSRON51 = "TSSRON51";
        public const string TWRDEF51 = "TWRDEF51";
        public const string TWRTPT52 = "TWRTPT52";
        public const string TWRTPT53 = "TWRTPT53";
        public const string UWTROC03 = "UWTROC03";
        public const string UWTROC04 = "UWTROC04";
        public const string VECGND01 = "VECGND01";
        public const string VECGND02 = "VECGND02";
        public const string VECGND21 = "VECGND21";
        public const string VECGND22 = "VECGND22";
        public const string VECWTR01 = "VECWTR01";
        public const string VECWTR02 = "VECWTR02";
        public const string VECWTR21 = "VECWTR21";
        public const string VECWTR22 = "VECWTR22";
        public const string WATTUR02 = "WATTUR02";
        public const string WAYPNT01 = "WAYPNT01";
        public const string WAYPNT02 = "WAYPNT02";
        public const string WAYPNT03 = "WAYPNT03";
        public const string WAYPNT04 = "WAYPNT04";
        public const string WAYPNT11 = "WAYPNT11";
        public const string WEDKLP03 = "WEDKLP03";
        public const string WIMCON01 = "WIMCON01";
        public const string WIMCON11 = "WIMCON11";
        public const string WNDFRM51 = "WNDFRM51";
        public const string WNDFRM61 = "WNDFRM61";
        public const string WNDMIL02 = "WNDMIL02";
        public const string WNDMIL12 = "WNDMIL12";
        public const string WRECKS01 = "WRECKS01";
        public const string WRECKS04 = "WRECKS04";
        public const string WRECKS05 = "WRECKS05";

        /// <summary>
        /// A second block of constants, whose values do not all follow the eight-character shape
        /// used above; Names treats them the same as the rest, since it filters only on being a
        /// public const.
        /// </summary>
        public const string JJCROS1 = "JJCROS1";
        public const string JJWRNHILIT = "JJWRNHILIT";
        public const string JJACHARE = "JJACHARE";
        public const string JJACHAREDNGHL = "JJACHAREDNGHL";
        public const string JJMSISYM = "JJMSISYM";
        public const string JJMSIARE = "JJMSIARE";
        public const string SEALLAISSAFETYUNREAD = "SEALLAISSAFETYUNREAD";
        /// <summary>
        /// From here on the value differs from the field name: the value contains dots, which an
        /// identifier cannot, so S52Symbol.AISATNSARTHELICOPTER returns
        /// "ENC.symbol.AISATN.SART.HELICOPTER", while Names yields "AISATNSARTHELICOPTER". To get
        /// from one form to the other, go through the constant itself rather than through the name
        /// string.
        /// </summary>
        public const string AISATNSARTHELICOPTER = "ENC.symbol.AISATN.SART.HELICOPTER";
        public const string AISATNSARTAIRCRAFT = "ENC.symbol.AISATN.SART.AIRCRAFT";
        public const string AISATNBASESTATION = "ENC.symbol.AISATN.BASESTATION";
        /// <summary>
        /// Name and value differ here as well, by a prefix on the value rather than by punctuation.
        /// Description("ATON_LOST") returns "ATON_LOST" unchanged, because descriptions has no key
        /// in either form.
        /// </summary>
        public const string ATON_LOST = "QUAMERO_ATON_LOST";
        public const string SART_LOCATING_DEVICE_LOST = "QUAMERO_SART_LOCATING_DEVICE_LOST";

        /// <summary>
        /// Maps identifier values to stored text and holds only four entries; every other
        /// identifier falls through to the echo in Description. The keys are written as string
        /// literals rather than through the constants, so renaming a constant or changing its value
        /// does not update them. The collection initializer calls Add for each pair, so a repeated
        /// key would throw while the type initializer runs, and that would show up as a
        /// TypeInitializationException on first use of any static member, Names included.
        /// </summary>
        private static Dictionary<string, string> descriptions = new Dictionary<string, string>
        {
            {"CHINFO08", "Information Note" },
            {"CHINFO09", "Caution Note" },
            {"DNGHILIT", "Danger Highlight" },
            {"EVENTS03", "Event Marker" },
        };
    }
}
