// Blank stand-in for the string table's hidden part: the program's texts are hidden in a byte
// block that is not in the sources. This part assigns a zero-filled block of the known length and
// one cache slot per entry, and adds each accessor the code calls with an empty slice (offset 9990,
// count 0), so every such accessor answers an empty text. No text and no decoder are here.
namespace App.Strings
{
   internal partial class StringTable
   {
      static StringTable()
      {
         EncodedData = new byte[9990];
         Cache = new string[572];
      }

      public static string BaseFileNotFound()
      {
         return Cache[364] ?? Decode(364, 9990, 0);
      }

      public static string FailedLabel()
      {
         return Cache[365] ?? Decode(365, 9990, 0);
      }

      public static string GetAllColumnsMessage()
      {
         return Cache[366] ?? Decode(366, 9990, 0);
      }

      public static string GetAncestryHeader()
      {
         return Cache[367] ?? Decode(367, 9990, 0);
      }

      public static string GetAncestryHeaderPrefix()
      {
         return Cache[368] ?? Decode(368, 9990, 0);
      }

      public static string GetCacheFileName()
      {
         return Cache[369] ?? Decode(369, 9990, 0);
      }

      public static string GetChromosomeLookupKey()
      {
         return Cache[370] ?? Decode(370, 9990, 0);
      }

      public static string GetColumnFileSuffix()
      {
         return Cache[371] ?? Decode(371, 9990, 0);
      }

      public static string GetColumnMessage()
      {
         return Cache[372] ?? Decode(372, 9990, 0);
      }

      public static string GetCombinedCountLine()
      {
         return Cache[373] ?? Decode(373, 9990, 0);
      }

      public static string GetCompareHeader()
      {
         return Cache[374] ?? Decode(374, 9990, 0);
      }

      public static string GetComparingMessage()
      {
         return Cache[375] ?? Decode(375, 9990, 0);
      }

      public static string GetCultureName()
      {
         return Cache[376] ?? Decode(376, 9990, 0);
      }

      public static string GetDecodeMeHeaderPrefix()
      {
         return Cache[377] ?? Decode(377, 9990, 0);
      }

      public static string GetDifferenceHeader()
      {
         return Cache[378] ?? Decode(378, 9990, 0);
      }

      public static string GetEvenLengthGenotype()
      {
         return Cache[379] ?? Decode(379, 9990, 0);
      }

      public static string GetFileFormatLine()
      {
         return Cache[380] ?? Decode(380, 9990, 0);
      }

      public static string GetFirstFileCountLine()
      {
         return Cache[381] ?? Decode(381, 9990, 0);
      }

      public static string GetFirstFileFormatLine()
      {
         return Cache[382] ?? Decode(382, 9990, 0);
      }

      public static string GetFirstFileHeader()
      {
         return Cache[383] ?? Decode(383, 9990, 0);
      }

      public static string GetFtdna30Header()
      {
         return Cache[384] ?? Decode(384, 9990, 0);
      }

      public static string GetFtdnaHeader()
      {
         return Cache[385] ?? Decode(385, 9990, 0);
      }

      public static string GetGeno20AltName()
      {
         return Cache[386] ?? Decode(386, 9990, 0);
      }

      public static string GetGeno20Header()
      {
         return Cache[387] ?? Decode(387, 9990, 0);
      }

      public static string GetGeno20HeaderPrefix()
      {
         return Cache[388] ?? Decode(388, 9990, 0);
      }

      public static string GetMatchCountLine()
      {
         return Cache[389] ?? Decode(389, 9990, 0);
      }

      public static string GetMergedChromosomeName()
      {
         return Cache[390] ?? Decode(390, 9990, 0);
      }

      public static string GetOddLengthGenotype()
      {
         return Cache[391] ?? Decode(391, 9990, 0);
      }

      public static string GetOutputFormatLine()
      {
         return Cache[392] ?? Decode(392, 9990, 0);
      }

      public static string GetPositionLookupKey()
      {
         return Cache[393] ?? Decode(393, 9990, 0);
      }

      public static string GetQuotedSeparator()
      {
         return Cache[394] ?? Decode(394, 9990, 0);
      }

      public static string GetReadingProgressText()
      {
         return Cache[395] ?? Decode(395, 9990, 0);
      }

      public static string GetRecordCountLine()
      {
         return Cache[396] ?? Decode(396, 9990, 0);
      }

      public static string GetRecordFormat()
      {
         return Cache[397] ?? Decode(397, 9990, 0);
      }

      public static string GetResultRowFormat()
      {
         return Cache[398] ?? Decode(398, 9990, 0);
      }

      public static string GetSecondFileCountLine()
      {
         return Cache[399] ?? Decode(399, 9990, 0);
      }

      public static string GetSecondFileFormatLine()
      {
         return Cache[400] ?? Decode(400, 9990, 0);
      }

      public static string GetSecondFileHeader()
      {
         return Cache[401] ?? Decode(401, 9990, 0);
      }

      public static string GetSkippedCountLine()
      {
         return Cache[402] ?? Decode(402, 9990, 0);
      }

      public static string GetTextLineFormat()
      {
         return Cache[403] ?? Decode(403, 9990, 0);
      }

      public static string GetTwentyThreeAndMeHeader()
      {
         return Cache[404] ?? Decode(404, 9990, 0);
      }

      public static string GetWrittenCountLine()
      {
         return Cache[405] ?? Decode(405, 9990, 0);
      }

      public static string GetXPositionLookupKey()
      {
         return Cache[406] ?? Decode(406, 9990, 0);
      }

      public static string GetYPositionLookupKey()
      {
         return Cache[407] ?? Decode(407, 9990, 0);
      }

      public static string ImportCompleted()
      {
         return Cache[408] ?? Decode(408, 9990, 0);
      }

      public static string MatchedCountFormat()
      {
         return Cache[409] ?? Decode(409, 9990, 0);
      }

      public static string MergeFailed()
      {
         return Cache[410] ?? Decode(410, 9990, 0);
      }

      public static string NoItemsSelectedCaption()
      {
         return Cache[411] ?? Decode(411, 9990, 0);
      }

      public static string NoItemsSelectedText()
      {
         return Cache[412] ?? Decode(412, 9990, 0);
      }

      public static string OperationFailed()
      {
         return Cache[413] ?? Decode(413, 9990, 0);
      }

      public static string OperationName()
      {
         return Cache[414] ?? Decode(414, 9990, 0);
      }

      public static string OutputRequiredCaption()
      {
         return Cache[415] ?? Decode(415, 9990, 0);
      }

      public static string OutputRequiredText()
      {
         return Cache[416] ?? Decode(416, 9990, 0);
      }

      public static string PR()
      {
         return Cache[417] ?? Decode(417, 9990, 0);
      }

      public static string PV()
      {
         return Cache[418] ?? Decode(418, 9990, 0);
      }

      public static string PW()
      {
         return Cache[419] ?? Decode(419, 9990, 0);
      }

      public static string ProcessingStatusText()
      {
         return Cache[420] ?? Decode(420, 9990, 0);
      }

      public static string Pv()
      {
         return Cache[421] ?? Decode(421, 9990, 0);
      }

      public static string QW()
      {
         return Cache[422] ?? Decode(422, 9990, 0);
      }

      public static string QX()
      {
         return Cache[423] ?? Decode(423, 9990, 0);
      }

      public static string QY()
      {
         return Cache[424] ?? Decode(424, 9990, 0);
      }

      public static string QZ()
      {
         return Cache[425] ?? Decode(425, 9990, 0);
      }

      public static string Qv()
      {
         return Cache[426] ?? Decode(426, 9990, 0);
      }

      public static string Qw()
      {
         return Cache[427] ?? Decode(427, 9990, 0);
      }

      public static string Qx()
      {
         return Cache[428] ?? Decode(428, 9990, 0);
      }

      public static string Qy()
      {
         return Cache[429] ?? Decode(429, 9990, 0);
      }

      public static string Qz()
      {
         return Cache[430] ?? Decode(430, 9990, 0);
      }

      public static string SourceFileNotFound()
      {
         return Cache[431] ?? Decode(431, 9990, 0);
      }

      public static string SourceRequiredCaption()
      {
         return Cache[432] ?? Decode(432, 9990, 0);
      }

      public static string SourceRequiredText()
      {
         return Cache[433] ?? Decode(433, 9990, 0);
      }

      public static string StatusMiddle()
      {
         return Cache[434] ?? Decode(434, 9990, 0);
      }

      public static string StatusPrefix()
      {
         return Cache[435] ?? Decode(435, 9990, 0);
      }

      public static string StatusSuffix()
      {
         return Cache[436] ?? Decode(436, 9990, 0);
      }

      public static string SucceededLabel()
      {
         return Cache[437] ?? Decode(437, 9990, 0);
      }

      public static string SummaryCaption()
      {
         return Cache[438] ?? Decode(438, 9990, 0);
      }

      public static string SummaryHeader()
      {
         return Cache[439] ?? Decode(439, 9990, 0);
      }

      public static string SyncFailed()
      {
         return Cache[440] ?? Decode(440, 9990, 0);
      }

      public static string TQ()
      {
         return Cache[441] ?? Decode(441, 9990, 0);
      }

      public static string TempFileSuffix()
      {
         return Cache[442] ?? Decode(442, 9990, 0);
      }

      public static string TotalLabel()
      {
         return Cache[443] ?? Decode(443, 9990, 0);
      }

      public static string Tq()
      {
         return Cache[444] ?? Decode(444, 9990, 0);
      }

      public static string UpdateCompleted()
      {
         return Cache[445] ?? Decode(445, 9990, 0);
      }

      public static string pK()
      {
         return Cache[446] ?? Decode(446, 9990, 0);
      }

      public static string pL()
      {
         return Cache[447] ?? Decode(447, 9990, 0);
      }

      public static string pT()
      {
         return Cache[448] ?? Decode(448, 9990, 0);
      }

      public static string pj()
      {
         return Cache[449] ?? Decode(449, 9990, 0);
      }

      public static string pk()
      {
         return Cache[450] ?? Decode(450, 9990, 0);
      }

      public static string pl()
      {
         return Cache[451] ?? Decode(451, 9990, 0);
      }

      public static string pt()
      {
         return Cache[452] ?? Decode(452, 9990, 0);
      }

      public static string qA()
      {
         return Cache[453] ?? Decode(453, 9990, 0);
      }

      public static string qB()
      {
         return Cache[454] ?? Decode(454, 9990, 0);
      }

      public static string qC()
      {
         return Cache[455] ?? Decode(455, 9990, 0);
      }

      public static string qD()
      {
         return Cache[456] ?? Decode(456, 9990, 0);
      }

      public static string qK()
      {
         return Cache[457] ?? Decode(457, 9990, 0);
      }

      public static string qL()
      {
         return Cache[458] ?? Decode(458, 9990, 0);
      }

      public static string qM()
      {
         return Cache[459] ?? Decode(459, 9990, 0);
      }

      public static string qN()
      {
         return Cache[460] ?? Decode(460, 9990, 0);
      }

      public static string qO()
      {
         return Cache[461] ?? Decode(461, 9990, 0);
      }

      public static string qP()
      {
         return Cache[462] ?? Decode(462, 9990, 0);
      }

      public static string qQ()
      {
         return Cache[463] ?? Decode(463, 9990, 0);
      }

      public static string qR()
      {
         return Cache[464] ?? Decode(464, 9990, 0);
      }

      public static string qS()
      {
         return Cache[465] ?? Decode(465, 9990, 0);
      }

      public static string qT()
      {
         return Cache[466] ?? Decode(466, 9990, 0);
      }

      public static string qU()
      {
         return Cache[467] ?? Decode(467, 9990, 0);
      }

      public static string qV()
      {
         return Cache[468] ?? Decode(468, 9990, 0);
      }

      public static string qW()
      {
         return Cache[469] ?? Decode(469, 9990, 0);
      }

      public static string qX()
      {
         return Cache[470] ?? Decode(470, 9990, 0);
      }

      public static string qa()
      {
         return Cache[471] ?? Decode(471, 9990, 0);
      }

      public static string qb()
      {
         return Cache[472] ?? Decode(472, 9990, 0);
      }

      public static string qc()
      {
         return Cache[473] ?? Decode(473, 9990, 0);
      }

      public static string qd()
      {
         return Cache[474] ?? Decode(474, 9990, 0);
      }

      public static string qk()
      {
         return Cache[475] ?? Decode(475, 9990, 0);
      }

      public static string ql()
      {
         return Cache[476] ?? Decode(476, 9990, 0);
      }

      public static string qm()
      {
         return Cache[477] ?? Decode(477, 9990, 0);
      }

      public static string qn()
      {
         return Cache[478] ?? Decode(478, 9990, 0);
      }

      public static string qo()
      {
         return Cache[479] ?? Decode(479, 9990, 0);
      }

      public static string qp()
      {
         return Cache[480] ?? Decode(480, 9990, 0);
      }

      public static string qq()
      {
         return Cache[481] ?? Decode(481, 9990, 0);
      }

      public static string qr()
      {
         return Cache[482] ?? Decode(482, 9990, 0);
      }

      public static string qs()
      {
         return Cache[483] ?? Decode(483, 9990, 0);
      }

      public static string qt()
      {
         return Cache[484] ?? Decode(484, 9990, 0);
      }

      public static string qu()
      {
         return Cache[485] ?? Decode(485, 9990, 0);
      }

      public static string qv()
      {
         return Cache[486] ?? Decode(486, 9990, 0);
      }

      public static string qw()
      {
         return Cache[487] ?? Decode(487, 9990, 0);
      }

      public static string UR()
      {
         return Cache[488] ?? Decode(488, 9990, 0);
      }

      public static string Ql()
      {
         return Cache[489] ?? Decode(489, 9990, 0);
      }

      public static string QL()
      {
         return Cache[490] ?? Decode(490, 9990, 0);
      }

      public static string GetString1567()
      {
         return Cache[491] ?? Decode(491, 9990, 0);
      }

      public static string GetString1568()
      {
         return Cache[492] ?? Decode(492, 9990, 0);
      }

      public static string GetString1593()
      {
         return Cache[493] ?? Decode(493, 9990, 0);
      }

      public static string GetString1594()
      {
         return Cache[494] ?? Decode(494, 9990, 0);
      }

      public static string GetString1595()
      {
         return Cache[495] ?? Decode(495, 9990, 0);
      }

      public static string GetString1596()
      {
         return Cache[496] ?? Decode(496, 9990, 0);
      }

      public static string GetString1605()
      {
         return Cache[497] ?? Decode(497, 9990, 0);
      }

      public static string GetString1606()
      {
         return Cache[498] ?? Decode(498, 9990, 0);
      }

      public static string GetString1646()
      {
         return Cache[499] ?? Decode(499, 9990, 0);
      }

      public static string GetString1647()
      {
         return Cache[500] ?? Decode(500, 9990, 0);
      }

      public static string GetString1648()
      {
         return Cache[501] ?? Decode(501, 9990, 0);
      }

      public static string GetString1649()
      {
         return Cache[502] ?? Decode(502, 9990, 0);
      }

      public static string GetString1650()
      {
         return Cache[503] ?? Decode(503, 9990, 0);
      }

      public static string GetString1651()
      {
         return Cache[504] ?? Decode(504, 9990, 0);
      }

      public static string GetString1652()
      {
         return Cache[505] ?? Decode(505, 9990, 0);
      }

      public static string GetString1653()
      {
         return Cache[506] ?? Decode(506, 9990, 0);
      }

      public static string GetString1654()
      {
         return Cache[507] ?? Decode(507, 9990, 0);
      }

      public static string GetString1655()
      {
         return Cache[508] ?? Decode(508, 9990, 0);
      }

      public static string GetString1656()
      {
         return Cache[509] ?? Decode(509, 9990, 0);
      }

      public static string GetString1657()
      {
         return Cache[510] ?? Decode(510, 9990, 0);
      }

      public static string GetString1658()
      {
         return Cache[511] ?? Decode(511, 9990, 0);
      }

      public static string GetString1659()
      {
         return Cache[512] ?? Decode(512, 9990, 0);
      }

      public static string GetString1660()
      {
         return Cache[513] ?? Decode(513, 9990, 0);
      }

      public static string GetString1661()
      {
         return Cache[514] ?? Decode(514, 9990, 0);
      }

      public static string GetString1662()
      {
         return Cache[515] ?? Decode(515, 9990, 0);
      }

      public static string GetString1663()
      {
         return Cache[516] ?? Decode(516, 9990, 0);
      }

      public static string GetString1664()
      {
         return Cache[517] ?? Decode(517, 9990, 0);
      }

      public static string GetString1665()
      {
         return Cache[518] ?? Decode(518, 9990, 0);
      }

      public static string GetString1666()
      {
         return Cache[519] ?? Decode(519, 9990, 0);
      }

      public static string GetString1667()
      {
         return Cache[520] ?? Decode(520, 9990, 0);
      }

      public static string GetString1668()
      {
         return Cache[521] ?? Decode(521, 9990, 0);
      }

      public static string GetString1669()
      {
         return Cache[522] ?? Decode(522, 9990, 0);
      }

      public static string GetString1670()
      {
         return Cache[523] ?? Decode(523, 9990, 0);
      }

      public static string GetString1671()
      {
         return Cache[524] ?? Decode(524, 9990, 0);
      }

      public static string GetString1672()
      {
         return Cache[525] ?? Decode(525, 9990, 0);
      }

      public static string GetString1673()
      {
         return Cache[526] ?? Decode(526, 9990, 0);
      }

      public static string GetString1674()
      {
         return Cache[527] ?? Decode(527, 9990, 0);
      }

      public static string GetString1675()
      {
         return Cache[528] ?? Decode(528, 9990, 0);
      }

      public static string GetString1676()
      {
         return Cache[529] ?? Decode(529, 9990, 0);
      }

      public static string GetString1677()
      {
         return Cache[530] ?? Decode(530, 9990, 0);
      }

      public static string GetString1678()
      {
         return Cache[531] ?? Decode(531, 9990, 0);
      }

      public static string GetString1679()
      {
         return Cache[532] ?? Decode(532, 9990, 0);
      }

      public static string GetString1680()
      {
         return Cache[533] ?? Decode(533, 9990, 0);
      }

      public static string GetString1681()
      {
         return Cache[534] ?? Decode(534, 9990, 0);
      }

      public static string GetString1682()
      {
         return Cache[535] ?? Decode(535, 9990, 0);
      }

      public static string GetString1683()
      {
         return Cache[536] ?? Decode(536, 9990, 0);
      }

      public static string GetString1684()
      {
         return Cache[537] ?? Decode(537, 9990, 0);
      }

      public static string GetString1685()
      {
         return Cache[538] ?? Decode(538, 9990, 0);
      }

      public static string GetString2010()
      {
         return Cache[539] ?? Decode(539, 9990, 0);
      }

      public static string GetString2011()
      {
         return Cache[540] ?? Decode(540, 9990, 0);
      }

      public static string GetString2012()
      {
         return Cache[541] ?? Decode(541, 9990, 0);
      }

      public static string GetString2110()
      {
         return Cache[542] ?? Decode(542, 9990, 0);
      }

      public static string GetString2111()
      {
         return Cache[543] ?? Decode(543, 9990, 0);
      }

      public static string GetString2112()
      {
         return Cache[544] ?? Decode(544, 9990, 0);
      }

      public static string GetString2113()
      {
         return Cache[545] ?? Decode(545, 9990, 0);
      }

      public static string GetString2114()
      {
         return Cache[546] ?? Decode(546, 9990, 0);
      }

      public static string GetString2116()
      {
         return Cache[547] ?? Decode(547, 9990, 0);
      }

      public static string GetMismatchMarker()
      {
         return Cache[548] ?? Decode(548, 9990, 0);
      }

      public static string GetInsertionMark()
      {
         return Cache[549] ?? Decode(549, 9990, 0);
      }

      public static string GetDeletionMark()
      {
         return Cache[550] ?? Decode(550, 9990, 0);
      }

      public static string GetTwentyThreeAndMePrimaryLabel()
      {
         return Cache[551] ?? Decode(551, 9990, 0);
      }

      public static string GetAncestryPrimaryLabel()
      {
         return Cache[552] ?? Decode(552, 9990, 0);
      }

      public static string GetTwentyThreeAndMeSecondaryLabel()
      {
         return Cache[553] ?? Decode(553, 9990, 0);
      }

      public static string GetAncestrySecondaryLabel()
      {
         return Cache[554] ?? Decode(554, 9990, 0);
      }




      public static string ChromosomeColumn()
      {
         return Cache[555] ?? Decode(555, 9990, 0);
      }

      public static string PositionColumn()
      {
         return Cache[556] ?? Decode(556, 9990, 0);
      }

      public static string IdColumn()
      {
         return Cache[557] ?? Decode(557, 9990, 0);
      }

      public static string ReferenceColumn()
      {
         return Cache[558] ?? Decode(558, 9990, 0);
      }

      public static string AlternateColumn()
      {
         return Cache[559] ?? Decode(559, 9990, 0);
      }

      public static string QualityColumn()
      {
         return Cache[560] ?? Decode(560, 9990, 0);
      }

      public static string FormatVersionKey()
      {
         return Cache[561] ?? Decode(561, 9990, 0);
      }

      public static string FormatVersionValue()
      {
         return Cache[562] ?? Decode(562, 9990, 0);
      }

      public static string HeaderLineFields()
      {
         return Cache[563] ?? Decode(563, 9990, 0);
      }

      public static string CountPerAlternate()
      {
         return Cache[564] ?? Decode(564, 9990, 0);
      }

      public static string CountPerAllele()
      {
         return Cache[565] ?? Decode(565, 9990, 0);
      }

      public static string CountPerGenotype()
      {
         return Cache[566] ?? Decode(566, 9990, 0);
      }

      public static string IntegerType()
      {
         return Cache[567] ?? Decode(567, 9990, 0);
      }

      public static string FloatType()
      {
         return Cache[568] ?? Decode(568, 9990, 0);
      }

      public static string StringType()
      {
         return Cache[569] ?? Decode(569, 9990, 0);
      }

      public static string CharacterType()
      {
         return Cache[570] ?? Decode(570, 9990, 0);
      }

      public static string FlagType()
      {
         return Cache[571] ?? Decode(571, 9990, 0);
      }
   }
}
