/*
 * Defines a byte-sized enumeration of geodetic datums, from WGS 72 and WGS 84 through many
 * regional and island datums to a generic local datum. Each member carries an EnumDisplayString
 * attribute from the imported Quamero.Data.Utils namespace holding a human-readable label. The
 * numeric value, the identifier and the shown text are therefore three separate things, and each
 * can be looked up on its own. Every number is assigned explicitly between 0 and 131, with Unset
 * at 0. The type holds no state or logic; it only fixes the mapping between numbers, identifiers
 * and labels.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
	/// <summary>
	/// Backing the enum with byte keeps each value in one byte, so only 0 to 255 can be held. An
	/// unchecked cast of an int variable holding 300 is truncated to 44, which is GunungSegara. In
	/// a checked context the same cast throws OverflowException.
	/// </summary>
	public enum HORDAT : byte
	{
		/// <summary>
		/// The attribute's DisplayString, not the identifier, is the text meant for display. Unset
		/// sits at 0, which is default(HORDAT), so a new field or array element reads as Unset
		/// until it is assigned.
		/// </summary>
		[EnumDisplayString(DisplayString = "Unset")]
		Unset=0,
		/// <summary>
		/// Every member states its number, so adding or reordering members does not shift existing
		/// numbers. Editing a number, however, changes what any stored or exchanged numeric value
		/// maps to.
		/// </summary>
		[EnumDisplayString(DisplayString = "WGS 72")]
		WGS72=1,
		/// <summary>
		/// Labels often differ from identifiers. Enum.Parse(typeof(HORDAT), "WGS 84") throws
		/// because the identifier is WGS84, so reading a label back means matching text against the
		/// attribute value.
		/// </summary>
		[EnumDisplayString(DisplayString = "WGS 84")]
		WGS84=2,
		[EnumDisplayString(DisplayString = "European 1950")]
		European1950=3,
		[EnumDisplayString(DisplayString = "Potsdam Datum")]
		PotsdamDatum=4,
		[EnumDisplayString(DisplayString = "Adindan")]
		Adindan=5,
		[EnumDisplayString(DisplayString = "Afgooye")]
		Afgooye=6,
		[EnumDisplayString(DisplayString = "Ain el Abd 1970")]
		AinElAbd1970=7,
		[EnumDisplayString(DisplayString = "Anna 1 Astro 1965")]
		Anna1Astro1965=8,
		[EnumDisplayString(DisplayString = "Antiqua Island Astro 1943")]
		AntiguaIslandAstro1943=9,
		[EnumDisplayString(DisplayString = "Arc 1950")]
		Arc1950=10,
		[EnumDisplayString(DisplayString = "Arc 1960")]
		Arc1960=11,
		[EnumDisplayString(DisplayString = "Ascension Island 1958")]
		AscensionIsland1958=12,
		[EnumDisplayString(DisplayString = "AStro beacon 'E' 1945")]
		AstroBeaconE1945=13,
		[EnumDisplayString(DisplayString = "Astro DOS 71/4")]
		AstroDOS714=14,
		[EnumDisplayString(DisplayString = "Astro Tern Island (FRIG) 1961")]
		AstroTernIsland1961=15,
		[EnumDisplayString(DisplayString = "Astronomical Station 1952")]
		AstronomicalStation1952=16,
		[EnumDisplayString(DisplayString = "Australian Geodetic 1966")]
		AustralianGeodetic1966=17,
		[EnumDisplayString(DisplayString = "Australian Geodetic 1984")]
		AustralianGeodetic1984=18,
		[EnumDisplayString(DisplayString = "Ayabelle Lighthouse")]
		AyabelleLighthouse=19,
		[EnumDisplayString(DisplayString = "Bellevue (IGN)")]
		BellevueIGN=20,
		[EnumDisplayString(DisplayString = "Bermuda 1957")]
		Bermuda1957=21,
		[EnumDisplayString(DisplayString = "Bissau")]
		Bissau=22,
		[EnumDisplayString(DisplayString = "Bogota Observatory")]
		BogotaObservatory=23,
		[EnumDisplayString(DisplayString = "Bukit Rimpah")]
		BukitRimpah=24,
		[EnumDisplayString(DisplayString = "Camp Area Astro")]
		CampAreaAstro=25,
		[EnumDisplayString(DisplayString = "Campo Inchauspe 1969")]
		CampoInchauspe1969=26,
		[EnumDisplayString(DisplayString = "Canton Astro 1966")]
		CantonAstro1966=27,
		[EnumDisplayString(DisplayString = "Cape")]
		Cape=28,
		[EnumDisplayString(DisplayString = "Cape Canaveral")]
		CapeCanaveral=29,
		[EnumDisplayString(DisplayString = "Carthage")]
		Carthage=30,
		[EnumDisplayString(DisplayString = "Chatam Island Astro 1971")]
		ChatamIslandAstro1971=31,
		[EnumDisplayString(DisplayString = "Chua Astro")]
		ChuaAstro=32,
		[EnumDisplayString(DisplayString = "Corrego Alegre")]
		CorregoAlegre=33,
		[EnumDisplayString(DisplayString = "Dabola")]
		Dabola=34,
		/// <summary>
		/// The label adds an alternate name in parentheses that the identifier lacks, so ToString()
		/// gives "Djakarta" while the display label gives "Djakarta (Batavia)".
		/// </summary>
		[EnumDisplayString(DisplayString = "Djakarta (Batavia)")]
		Djakarta=35,
		[EnumDisplayString(DisplayString = "DOS 1968")]
		Dos1968=36,
		[EnumDisplayString(DisplayString = "Easter Island 1967")]
		EasterIsland1967=37,
		[EnumDisplayString(DisplayString = "European 1979")]
		European1979=38,
		[EnumDisplayString(DisplayString = "Fort Thomas 1955")]
		FortThomas1955=39,
		[EnumDisplayString(DisplayString = "Gan 1970")]
		Gan1970=40,
		[EnumDisplayString(DisplayString = "Geodetic Datum 1949")]
		GeodeticDatum1949=41,
		[EnumDisplayString(DisplayString = "Graciosa Base SW 1948")]
		GraciosaBaseSW948=42,
		[EnumDisplayString(DisplayString = "Guam 1963")]
		Guam1963=43,
		[EnumDisplayString(DisplayString = "Gunung Segara")]
		GunungSegara=44,
		[EnumDisplayString(DisplayString = "GUX 1 Astro")]
		Gux1Astro=45,
		[EnumDisplayString(DisplayString = "Herat North")]
		HeratNorth=46,
		[EnumDisplayString(DisplayString = "Hjorsey 1955")]
		Hjorsey1955=47,
		[EnumDisplayString(DisplayString = "Hong Kong 1963")]
		HongKong1963=48,
		[EnumDisplayString(DisplayString = "Hu-Tzu-Shan")]
		HuTzuShan=49,
		[EnumDisplayString(DisplayString = "Indian")]
		Indian=50,
		[EnumDisplayString(DisplayString = "Indian 1954")]
		Indian1954=51,
		[EnumDisplayString(DisplayString = "Indian 1975")]
		Indian1975=52,
		[EnumDisplayString(DisplayString = "Ireland 1965")]
		Ireland1965=53,
		[EnumDisplayString(DisplayString = "ISTS 061 Astro 1968")]
		ISTS061Astro1968=54,
		[EnumDisplayString(DisplayString = "ISTS 073 Astro 1969")]
		ISTS073Astro1969=55,
		[EnumDisplayString(DisplayString = "Johnston Island 1961")]
		JohnstonIsland1961=56,
		[EnumDisplayString(DisplayString = "Kandawala")]
		Kandawala=57,
		[EnumDisplayString(DisplayString = "Kerguelen Island 1949")]
		KerguelenIsland1949=58,
		[EnumDisplayString(DisplayString = "Kertau 1948")]
		Kertau1948=59,
		[EnumDisplayString(DisplayString = "Kusaie Astro 1951")]
		KusaieAstro1951=60,
		[EnumDisplayString(DisplayString = "L. C. 5 Astro 1961")]
		LC5Astro1961=61,
		[EnumDisplayString(DisplayString = "Leigon")]
		Leigon=62,
		[EnumDisplayString(DisplayString = "Liberia 1964")]
		Liberia1964=63,
		[EnumDisplayString(DisplayString = "Luzon")]
		Luzon=64,
		[EnumDisplayString(DisplayString = "Mahe 1971")]
		Mahe1971=65,
		[EnumDisplayString(DisplayString = "Massawa")]
		Massawa=66,
		[EnumDisplayString(DisplayString = "Merchich")]
		Merchich=67,
		[EnumDisplayString(DisplayString = "Midway Astro 1961")]
		MidwayAstro1961=68,
		[EnumDisplayString(DisplayString = "Minna")]
		Minna=69,
		[EnumDisplayString(DisplayString = "Montserrat Island Astro 1958")]
		MontserratIslandAstro1958=70,
		[EnumDisplayString(DisplayString = "Mporaloko")]
		Mporaloko=71,
		[EnumDisplayString(DisplayString = "Nahrwan")]
		Nahrwan=72,
		/// <summary>
		/// The comma is part of this label, so code that joins or splits labels on commas would
		/// treat "Naparima" and "BWI" as two pieces.
		/// </summary>
		[EnumDisplayString(DisplayString = "Naparima, BWI")]
		NaparimaBwi=73,
		[EnumDisplayString(DisplayString = "North American 1927")]
		NorthAmerican1927=74,
		[EnumDisplayString(DisplayString = "North American 1983")]
		NorthAmerican1983=75,
		[EnumDisplayString(DisplayString = "Observatorio Meterologico 1939")]
		ObservatorioMeteorologico1939=76,
		[EnumDisplayString(DisplayString = "Old Egyptian 1907")]
		OldEgyptian1907=77,
		[EnumDisplayString(DisplayString = "Old Hawaiian")]
		OldHawaiian=78,
		[EnumDisplayString(DisplayString = "Oman")]
		Oman=79,
		[EnumDisplayString(DisplayString = "Ordnance Survey of Great Britian 1936")]
		OrdnanceSurveyOfGreatBritain1936=80,
		[EnumDisplayString(DisplayString = "Pico de las Nieves")]
		PicoDeLasNieves=81,
		[EnumDisplayString(DisplayString = "Pitcairn Astro 1967")]
		PitcairnAstro1967=82,
		[EnumDisplayString(DisplayString = "Point 58")]
		Point58=83,
		[EnumDisplayString(DisplayString = "Pointe Noire 1948")]
		PointeNoire1948=84,
		[EnumDisplayString(DisplayString = "Porto Santo 1936")]
		PortoSanto1936=85,
		[EnumDisplayString(DisplayString = "Provisional South American 1956")]
		ProvisionalSouthAmerican1956=86,
		[EnumDisplayString(DisplayString = "Provisional South Chilean 1963 (also known as Hito XVIII 1963)")]
		ProvisionalSouthChilean1963=87,
		[EnumDisplayString(DisplayString = "Puerto Rico")]
		PuertoRico=88,
		[EnumDisplayString(DisplayString = "Qatar National")]
		QatarNational=89,
		[EnumDisplayString(DisplayString = "Qornoq")]
		Qornoq=90,
		[EnumDisplayString(DisplayString = "Reunion")]
		Reunion=91,
		[EnumDisplayString(DisplayString = "Rome 1940")]
		Rome1940=92,
		[EnumDisplayString(DisplayString = "Santo (DOS) 1965")]
		SantoDos1965=93,
		[EnumDisplayString(DisplayString = "Sao Braz")]
		SaoBraz=94,
		[EnumDisplayString(DisplayString = "Sapper Hill 1943")]
		SapperHill1943=95,
		[EnumDisplayString(DisplayString = "Schwarzeck")]
		Schwarzeck=96,
		[EnumDisplayString(DisplayString = "Selvagem Grande 1938")]
		SelvagemGrande1938=97,
		[EnumDisplayString(DisplayString = "South American 1969")]
		SouthAmerican1969=98,
		[EnumDisplayString(DisplayString = "South Asia")]
		SouthAsia=99,
		[EnumDisplayString(DisplayString = "Tananarive Observatory 1925")]
		TananariveObservatory1925=100,
		[EnumDisplayString(DisplayString = "Timbalai 1948")]
		Timbalai1948=101,
		[EnumDisplayString(DisplayString = "Tokyo")]
		Tokyo=102,
		[EnumDisplayString(DisplayString = "Tristan Astro 1968")]
		TristanAstro1968=103,
		[EnumDisplayString(DisplayString = "Viti Levu 1916")]
		VitiLevu1916=104,
		[EnumDisplayString(DisplayString = "Wake-Eniwetok 1960")]
		WakeEniwetok1960=105,
		[EnumDisplayString(DisplayString = "Wake Island Astro 1952")]
		WakeIslandAstro1952=106,
		[EnumDisplayString(DisplayString = "Yacare")]
		Yacare=107,
		[EnumDisplayString(DisplayString = "Zanderij")]
		Zanderij=108,
		/// <summary>
		/// Members from Adindan at 5 to Zanderij at 108 largely follow their labels alphabetically.
		/// From here on the numbers no longer follow that order, so sorting by number and sorting
		/// by label give different sequences.
		/// </summary>
		[EnumDisplayString(DisplayString = "American Samoa 1962")]
		AmericanSamoa1962=109,
		[EnumDisplayString(DisplayString = "Deception Island Indian 1960")]
		DeceptionIslandIndian1960=110,
		/// <summary>
		/// The numbering jumps from 110 to 112. No member has 111, so Enum.IsDefined returns false
		/// for it, and ToString() on a HORDAT holding 111 returns "111".
		/// </summary>
		[EnumDisplayString(DisplayString = "Indonesian 1974")]
		Indonesian1974=112,
		[EnumDisplayString(DisplayString = "North Sahara 1959")]
		NorthSahara1959=113,
		/// <summary>
		/// Pulkovo1942 here and S42Pulkovo1942 at 115 are separate members with separate numbers
		/// and labels, not aliases, so the two never compare equal.
		/// </summary>
		[EnumDisplayString(DisplayString = "Pulkovo")]
		Pulkovo1942=114,
		[EnumDisplayString(DisplayString = "S-42 (Pulkovo 1942)")]
		S42Pulkovo1942=115,
		[EnumDisplayString(DisplayString = "S-JYSK")]
		SJYSK=116,
		[EnumDisplayString(DisplayString = "Voirol 1950")]
		Voirol1950=117,
		[EnumDisplayString(DisplayString = "Average Terrestrial System 1977")]
		AverageTerrestrialSystem1977=118,
		[EnumDisplayString(DisplayString = "")]
		CompensationGeodesiqueDuQuebec1977=119,
		[EnumDisplayString(DisplayString = "Finnish (KKJ)")]
		Finnish=120,
		[EnumDisplayString(DisplayString = "Ordnance Survey of Ireland")]
		OrdnanceSurveyOfIreland=121,
		[EnumDisplayString(DisplayString = "Revised Kertau")]
		RevisedKertau=122,
		[EnumDisplayString(DisplayString = "Revised Nahrwan")]
		RevisedNahrwan=123,
		[EnumDisplayString(DisplayString = "GGRS 76 (Greece)")]
		GGRS76=124,
		[EnumDisplayString(DisplayString = "Nouvelle Triangulation de France")]
		NouvelleTriangulationDeFrance=125,
		[EnumDisplayString(DisplayString = "RT 90 (Sweden)")]
		Rt90=126,
		[EnumDisplayString(DisplayString = "Geocentric Datum of Australia (GDA)")]
		GeocentricDatumOfAustralia=127,
		[EnumDisplayString(DisplayString = "BJZ54 (A954 Beijing Coordinates)")]
		BJZ54=128,
		[EnumDisplayString(DisplayString = "Modified BJZ54")]
		ModifiedBJZ54=129,
		[EnumDisplayString(DisplayString = "GDZ80")]
		GDZ80=130,
		/// <summary>
		/// LocalDatum at 131 is the highest member, so values 132 to 255 fit the byte type but name
		/// no member. Enum.GetValues returns members in numeric order, ending here.
		/// </summary>
		[EnumDisplayString(DisplayString = "Local datum")]
		LocalDatum=131
	}
}
