namespace Dradetro.TorveLin.Shapes.IO {
    /// <summary>
    /// Enumerates the codes for the predefined geographic coordinate systems.
    /// </summary>
    public enum GeographicCoordinateSystemTypeCode : ushort {
        /// <summary>
        /// Adindan.
        /// </summary>
        GCS_Adindan = 4201,
        /// <summary>
        /// Afgooye.
        /// </summary>
        GCS_Afgooye = 4205,
        /// <summary>
        /// Agadez.
        /// </summary>
        GCS_Agadez = 4206,
        /// <summary>
        /// Australian Geodetic Datum 1966.
        /// </summary>
        GCS_AGD66 = 4202,
        /// <summary>
        /// Australian Geodetic Datum 1984.
        /// </summary>
        GCS_AGD84 = 4203,
        /// <summary>
        /// Ain El Abd.
        /// </summary>
        GCS_Ain_el_Abd = 4204,
        /// <summary>
        /// Amersfoort.
        /// </summary>
        GCS_Amersfoort = 4289,
        /// <summary>
        /// Aratu.
        /// </summary>
        GCS_Aratu = 4208,
        /// <summary>
        /// Arc 1950.
        /// </summary>
        GCS_Arc_1950 = 4209,
        /// <summary>
        /// Arc 1960.
        /// </summary>
        GCS_Arc_1960 = 4210,
        /// <summary>
        /// ATF (Paris).
        /// </summary>
        GCS_ATF_Paris = 4901,
        /// <summary>
        /// Barbados.
        /// </summary>
        GCS_Barbados = 4212,
        /// <summary>
        /// Batavia.
        /// </summary>
        GCS_Batavia = 4211,
        /// <summary>
        /// Batavia (Jakarta).
        /// </summary>
        GCS_Batavia_Jakarta = 4813,
        /// <summary>
        /// Beduaram.
        /// </summary>
        GCS_Beduaram = 4213,
        /// <summary>
        /// Beijing 1954.
        /// </summary>
        GCS_Beijing_1954 = 4214,
        /// <summary>
        /// Belge 1950.
        /// </summary>
        GCS_Belge_1950 = 4215,
        /// <summary>
        /// Belge 1950 (Brussels).
        /// </summary>
        GCS_Belge_1950_Brussels = 4809,
        /// <summary>
        /// Belge 1972.
        /// </summary>
        GCS_Belge_1972 = 4313,
        /// <summary>
        /// Bermuda 1957.
        /// </summary>
        GCS_Bermuda_1957 = 4216,
        /// <summary>
        /// Bern 1898.
        /// </summary>
        GCS_Bern_1898 = 4217,
        /// <summary>
        /// Bern 1898 (Bern).
        /// </summary>
        GCS_Bern_1898_Bern = 4801,
        /// <summary>
        /// Bern 1938.
        /// </summary>
        GCS_Bern_1938 = 4306,
        /// <summary>
        /// Bogota.
        /// </summary>
        GCS_Bogota = 4218,
        /// <summary>
        /// Bogota (Bogota).
        /// </summary>
        GCS_Bogota_Bogota = 4802,
        /// <summary>
        /// Bukit Rimpah.
        /// </summary>
        GCS_Bukit_Rimpah = 4219,
        /// <summary>
        /// Camacupa.
        /// </summary>
        GCS_Camacupa = 4220,
        /// <summary>
        /// Campo Inchauspe.
        /// </summary>
        GCS_Campo_Inchauspe = 4221,
        /// <summary>
        /// Cape.
        /// </summary>
        GCS_Cape = 4222,
        /// <summary>
        /// Carthage.
        /// </summary>
        GCS_Carthage = 4223,
        /// <summary>
        /// Chua.
        /// </summary>
        GCS_Chua = 4224,
        /// <summary>
        /// Conakry 1905.
        /// </summary>
        GCS_Conakry_1905 = 4315,
        /// <summary>
        /// Corrego Alegre.
        /// </summary>
        GCS_Corrego_Alegre = 4225,
        /// <summary>
        /// Cote d'Ivoire.
        /// </summary>
        GCS_Cote_d_Ivoire = 4226,
        /// <summary>
        /// Datum 73.
        /// </summary>
        GCS_Datum_73 = 4274,
        /// <summary>
        /// Deir ez Zor.
        /// </summary>
        GCS_Deir_ez_Zor = 4227,
        /// <summary>
        /// Deutsche Hauptdreiecksnetz.
        /// </summary>
        GCS_DHDN = 4314,
        /// <summary>
        /// Douala.
        /// </summary>
        GCS_Douala = 4228,
        /// <summary>
        /// European Datum 1950.
        /// </summary>
        GCS_ED50 = 4230,
        /// <summary>
        /// European Datum 1987.
        /// </summary>
        GCS_ED87 = 4231,
        /// <summary>
        /// Egypt 1907.
        /// </summary>
        GCS_Egypt_1907 = 4229,
        /// <summary>
        /// Reseau Europeen Terrestre 1989.
        /// </summary>
        GCS_EUREF89 = 4258,
        /// <summary>
        /// Fahud.
        /// </summary>
        GCS_Fahud = 4232,
        /// <summary>
        /// Gandajika (Base).
        /// </summary>
        GCS_Gandajika_1970 = 4233,
        /// <summary>
        /// Garoua.
        /// </summary>
        GCS_Garoua = 4234,
        /// <summary>
        /// Geodetic Datum 1949.
        /// </summary>
        GCS_GD49 = 4272,
        /// <summary>
        /// Geocentric Datum of Australia 1994.
        /// </summary>
        GCS_GDA94 = 4283,
        /// <summary>
        /// Guyane Francaise.
        /// </summary>
        GCS_Guyane_Francaise = 4235,
        /// <summary>
        /// Hungarian Datum 1972.
        /// </summary>
        GCS_HD72 = 4237,
        /// <summary>
        /// Herat North.
        /// </summary>
        GCS_Herat_North = 4255,
        /// <summary>
        /// Hito XVIII 1963.
        /// </summary>
        GCS_Hito_XVIII_1963 = 4254,
        /// <summary>
        /// Hu Tzu Shan.
        /// </summary>
        GCS_Hu_Tzu_Shan = 4236,
        /// <summary>
        /// Institut Geographique du Congo Belge 1974.
        /// </summary>
        GCS_ID74 = 4238,
        /// <summary>
        /// Indian 1954.
        /// </summary>
        GCS_Indian_1954 = 4239,
        /// <summary>
        /// Indian 1975.
        /// </summary>
        GCS_Indian_1975 = 4240,
        /// <summary>
        /// Jamaica 1969.
        /// </summary>
        GCS_JAD69 = 4242,
        /// <summary>
        /// Jamaica 1875.
        /// </summary>
        GCS_Jamaica_1875 = 4241,
        /// <summary>
        /// Kalianpur.
        /// </summary>
        GCS_Kalianpur = 4243,
        /// <summary>
        /// Kandawala.
        /// </summary>
        GCS_Kandawala = 4244,
        /// <summary>
        /// Kertau.
        /// </summary>
        GCS_Kertau = 4245,
        /// <summary>
        /// Kuwait Oil Company.
        /// </summary>
        GCS_KOC = 4246,
        /// <summary>
        /// La Canoa.
        /// </summary>
        GCS_La_Canoa = 4247,
        /// <summary>
        /// Lake.
        /// </summary>
        GCS_Lake = 4249,
        /// <summary>
        /// Leigon.
        /// </summary>
        GCS_Leigon = 4250,
        /// <summary>
        /// Liberia 1964.
        /// </summary>
        GCS_Liberia_1964 = 4251,
        /// <summary>
        /// Lisbon 1890.
        /// </summary>
        GCS_Lisbon = 4207,
        /// <summary>
        /// Lisbon 1890 (Lisbon).
        /// </summary>
        GCS_Lisbon_Lisbon = 4803,
        /// <summary>
        /// Loma Quintana.
        /// </summary>
        GCS_Loma_Quintana = 4288,
        /// <summary>
        /// Lome.
        /// </summary>
        GCS_Lome = 4252,
        /// <summary>
        /// Luzon 1911.
        /// </summary>
        GCS_Luzon_1911 = 4253,
        /// <summary>
        /// M'poraloko.
        /// </summary>
        GCS_M_poraloko = 4266,
        /// <summary>
        /// Mahe 1971.
        /// </summary>
        GCS_Mahe_1971 = 4256,
        /// <summary>
        /// Makassar.
        /// </summary>
        GCS_Makassar = 4257,
        /// <summary>
        /// Makassar (Jakarta).
        /// </summary>
        GCS_Makassar_Jakarta = 4804,
        /// <summary>
        /// Malongo 1987.
        /// </summary>
        GCS_Malongo_1987 = 4259,
        /// <summary>
        /// Manoca.
        /// </summary>
        GCS_Manoca = 4260,
        /// <summary>
        /// Massawa.
        /// </summary>
        GCS_Massawa = 4262,
        /// <summary>
        /// Merchich.
        /// </summary>
        GCS_Merchich = 4261,
        /// <summary>
        /// Militar-Geographische Institut.
        /// </summary>
        GCS_MGI_Ferro = 4805,
        /// <summary>
        /// Mhast.
        /// </summary>
        GCS_Mhast = 4264,
        /// <summary>
        /// Minna.
        /// </summary>
        GCS_Minna = 4263,
        /// <summary>
        /// Monte Mario.
        /// </summary>
        GCS_Monte_Mario = 4265,
        /// <summary>
        /// Monte Mario (Rome).
        /// </summary>
        GCS_Monte_Mario_Rome = 4806,
        /// <summary>
        /// North American Datum 1927 (Michigan).
        /// </summary>
        GCS_NAD_Michigan = 4268,
        /// <summary>
        /// North American Datum 1927.
        /// </summary>
        GCS_NAD27 = 4267,
        /// <summary>
        /// North American Datum 1983.
        /// </summary>
        GCS_NAD83 = 4269,
        /// <summary>
        /// Nahrwan 1967.
        /// </summary>
        GCS_Nahrwan_1967 = 4270,
        /// <summary>
        /// Naparima 1972.
        /// </summary>
        GCS_Naparima_1972 = 4271,
        /// <summary>
        /// Nord de Guerre (Paris).
        /// </summary>
        GCS_NDG_Paris = 4902,
        /// <summary>
        /// NGO 1948.
        /// </summary>
        GCS_NGO_1948 = 4273,
        /// <summary>
        /// Nord Sahara 1959.
        /// </summary>
        GCS_Nord_Sahara_1959 = 4307,
        /// <summary>
        /// NSWC 9Z-2.
        /// </summary>
        GCS_NSWC_9Z_2 = 4276,
        /// <summary>
        /// NTF.
        /// </summary>
        GCS_NTF = 4275,
        /// <summary>
        /// NTF (Paris).
        /// </summary>
        GCS_NTF_Paris = 4807,
        /// <summary>
        /// OS (SN) 1980.
        /// </summary>
        GCS_OS_SN80 = 4279,
        /// <summary>
        /// Ordnance Survey of Great Britain 1936.
        /// </summary>
        GCS_OSGB_1936 = 4277,
        /// <summary>
        /// Ordnance Survey of Great Britain 1970.
        /// </summary>
        GCS_OSGB70 = 4278,
        /// <summary>
        /// Padang.
        /// </summary>
        GCS_Padang = 4280,
        /// <summary>
        /// Padang (Jakarta).
        /// </summary>
        GCS_Padang_Jakarta = 4808,
        /// <summary>
        /// Palestine 1923.
        /// </summary>
        GCS_Palestine_1923 = 4281,
        /// <summary>
        /// Pointe Noire.
        /// </summary>
        GCS_Pointe_Noire = 4282,
        /// <summary>
        /// Provisional South American Datum 1956.
        /// </summary>
        GCS_PSAD56 = 4248,
        /// <summary>
        /// Pulkovo 1942.
        /// </summary>
        GCS_Pulkovo_1942 = 4284,
        /// <summary>
        /// Qatar.
        /// </summary>
        GCS_Qatar = 4285,
        /// <summary>
        /// Qatar 1948.
        /// </summary>
        GCS_Qatar_1948 = 4286,
        /// <summary>
        /// Qornoq.
        /// </summary>
        GCS_Qornoq = 4287,
        /// <summary>
        /// Rikets koordinatsystem 1938.
        /// </summary>
        GCS_RT38 = 4290,
        /// <summary>
        /// South American Datum 1969.
        /// </summary>
        GCS_SAD69 = 4291,
        /// <summary>
        /// Sapper Hill 1943.
        /// </summary>
        GCS_Sapper_Hill_1943 = 4292,
        /// <summary>
        /// Schwarzeck.
        /// </summary>
        GCS_Schwarzeck = 4293,
        /// <summary>
        /// Segora.
        /// </summary>
        GCS_Segora = 4294,
        /// <summary>
        /// Serindung.
        /// </summary>
        GCS_Serindung = 4295,
        /// <summary>
        /// Stockholm 1938.
        /// </summary>
        GCS_Stockholm_1938 = 4308,
        /// <summary>
        /// Sudan.
        /// </summary>
        GCS_Sudan = 4296,
        /// <summary>
        /// Tananarive.
        /// </summary>
        GCS_Tananarive = 4297,
        /// <summary>
        /// Tananarive (Paris).
        /// </summary>
        GCS_Tananarive_Paris = 4810,
        /// <summary>
        /// TC 1948.
        /// </summary>
        GCS_TC_1948 = 4303,
        /// <summary>
        /// Timbalai 1948.
        /// </summary>
        GCS_Timbalai_1948 = 4298,
        /// <summary>
        /// TM65.
        /// </summary>
        GCS_TM65 = 4299,
        /// <summary>
        /// TM75.
        /// </summary>
        GCS_TM75 = 4300,
        /// <summary>
        /// Tokyo.
        /// </summary>
        GCS_Tokyo = 4301,
        /// <summary>
        /// Trinidad 1903.
        /// </summary>
        GCS_Trinidad_1903 = 4302,
        /// <summary>
        /// Voirol 1875.
        /// </summary>
        GCS_Voirol_1875 = 4304,
        /// <summary>
        /// Voirol 1875 (Paris).
        /// </summary>
        GCS_Voirol_1875_Paris = 4811,
        /// <summary>
        /// Voirol Unifie 1960.
        /// </summary>
        GCS_Voirol_Unifie = 4305,
        /// <summary>
        /// Voirol Unifie 1960 (Paris).
        /// </summary>
        GCS_Voirol_Unifie_Paris = 4812,
        /// <summary>
        /// WGS 1972.
        /// </summary>
        GCS_WGS_72 = 4322,
        /// <summary>
        /// WGS 1972 Transit Broadcast Ephemeris.
        /// </summary>
        GCS_WGS_72BE = 4324,
        /// <summary>
        /// World Geodetic System 1984.
        /// </summary>
        GCS_WGS_84 = 4326,
        /// <summary>
        /// Yacare.
        /// </summary>
        GCS_Yacare = 4309,
        /// <summary>
        /// Yoff.
        /// </summary>
        GCS_Yoff = 4310,
        /// <summary>
        /// Zanderij.
        /// </summary>
        GCS_Zanderij = 4311,
        /// <summary>
        /// Airy 1830.
        /// </summary>
        GCSE_Airy1830 = 4001,
        /// <summary>
        /// Airy 1830 Modified.
        /// </summary>
        GCSE_AiryModified1849 = 4002,
        /// <summary>
        /// Australian National Spheroid.
        /// </summary>
        GCSE_AustralianNationalSpheroid = 4003,
        /// <summary>
        /// Bessel 1841.
        /// </summary>
        GCSE_Bessel1841 = 4004,
        /// <summary>
        /// Bessel Modified.
        /// </summary>
        GCSE_BesselModified = 4005,
        /// <summary>
        /// Bessel Namibia.
        /// </summary>
        GCSE_BesselNamibia = 4006,
        /// <summary>
        /// Clarke 1858.
        /// </summary>
        GCSE_Clarke1858 = 4007,
        /// <summary>
        /// Clarke 1866.
        /// </summary>
        GCSE_Clarke1866 = 4008,
        /// <summary>
        /// Clarke 1866 Michigan.
        /// </summary>
        GCSE_Clarke1866Michigan = 4009,
        /// <summary>
        /// Clarke 1880 variant.
        /// </summary>
        GCSE_Clarke1880 = 4034,
        /// <summary>
        /// Clarke 1880 (Arc).
        /// </summary>
        GCSE_Clarke1880_Arc = 4013,
        /// <summary>
        /// Clarke 1880 (Benoit).
        /// </summary>
        GCSE_Clarke1880_Benoit = 4010,
        /// <summary>
        /// Clarke 1880 (IGN).
        /// </summary>
        GCSE_Clarke1880_IGN = 4011,
        /// <summary>
        /// Clarke 1880 (Revised Geodetic System).
        /// </summary>
        GCSE_Clarke1880_RGS = 4012,
        /// <summary>
        /// Clarke 1880 (Italy).
        /// </summary>
        GCSE_Clarke1880_SGA1922 = 4014,
        /// <summary>
        /// Everest 1830 1937 Adjustment.
        /// </summary>
        GCSE_Everest1830_1937Adjustment = 4015,
        /// <summary>
        /// Everest 1830 1967 Definition.
        /// </summary>
        GCSE_Everest1830_1967Definition = 4016,
        /// <summary>
        /// Everest 1830 1975 Definition.
        /// </summary>
        GCSE_Everest1830_1975Definition = 4017,
        /// <summary>
        /// Everest 1830 Modified.
        /// </summary>
        GCSE_Everest1830Modified = 4018,
        /// <summary>
        /// GEM 10C.
        /// </summary>
        GCSE_GEM10C = 4031,
        /// <summary>
        /// GRS 1980.
        /// </summary>
        GCSE_GRS1980 = 4019,
        /// <summary>
        /// Helmert 1906.
        /// </summary>
        GCSE_Helmert1906 = 4020,
        /// <summary>
        /// Indonesian National Spheroid.
        /// </summary>
        GCSE_IndonesianNationalSpheroid = 4021,
        /// <summary>
        /// International 1924.
        /// </summary>
        GCSE_International1924 = 4022,
        /// <summary>
        /// International 1967.
        /// </summary>
        GCSE_International1967 = 4023,
        /// <summary>
        /// Krassowsky 1940.
        /// </summary>
        GCSE_Krassowsky1940 = 4024,
        /// <summary>
        /// NWL 10D.
        /// </summary>
        GCSE_NWL10D = 4026,
        /// <summary>
        /// NWL 9D.
        /// </summary>
        GCSE_NWL9D = 4025,
        /// <summary>
        /// OSU86F.
        /// </summary>
        GCSE_OSU86F = 4032,
        /// <summary>
        /// OSU91A.
        /// </summary>
        GCSE_OSU91A = 4033,
        /// <summary>
        /// Plessis 1817 (France).
        /// </summary>
        GCSE_Plessis1817 = 4027,
        /// <summary>
        /// Sphere.
        /// </summary>
        GCSE_Sphere = 4035,
        /// <summary>
        /// Struve 1860.
        /// </summary>
        GCSE_Struve1860 = 4028,
        /// <summary>
        /// War Office.
        /// </summary>
        GCSE_WarOffice = 4029,
        /// <summary>
        /// WGS 84.
        /// </summary>
        GCSE_WGS84 = 4030,
        /// <summary>
        /// User-defined.
        /// </summary>
        UserDefined = 32767
    }
}
