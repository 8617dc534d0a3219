/*
 * Turns byte ranges of one shared UTF-8 array into strings on demand and keeps each result, so
 * later calls for the same slot return the stored string instead of decoding again. Each numbered
 * getter reads its own entry of Cache, and only when that entry is null calls Decode with its slot
 * number, a byte offset and a byte count. Decode converts that range, writes the text into the
 * slot and returns it. The getters' ranges sit end to end with no gaps or overlaps, covering bytes
 * 0 up to 9990. Getter N only ever reads and fills slot N. Both static arrays must hold non-null
 * arrays before the first getter runs.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace App.Strings
{
   [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
   internal partial class StringTable
   {
      /// <summary>
      /// Holds the UTF-8 bytes for every slot back to back, and this class only reads from it. The
      /// highest range ends at 9974 + 16 = 9990, so the array needs at least 9990 bytes, or the
      /// last getter's decode throws ArgumentOutOfRangeException. A null array makes the first
      /// decode throw ArgumentNullException.
      /// </summary>
      internal static byte[] EncodedData;

      /// <summary>
      /// One entry per getter, indexed 0 through 363, so the array needs at least 364 entries. A
      /// null entry means that slot has not been decoded yet. If the array itself is null, every
      /// getter throws NullReferenceException on its first read, before any byte is decoded.
      /// </summary>
      internal static string[] Cache;

      /// <summary>
      /// Decodes count bytes from offset as UTF-8, stores the text in Cache[index], then returns
      /// it; the store is what lets the matching getter skip decoding next time. count is in bytes,
      /// not chars, so a two-byte UTF-8 sequence yields one char and the string's Length can be
      /// less than count. Under Encoding.UTF8's default replacement behaviour, malformed or cut
      /// sequences become U+FFFD instead of throwing.
      /// </summary>
      private static string Decode(int index, int offset, int count)
      {
         // With count 0, GetString returns an empty string without reading any byte, which is the
         // path slot 45 takes; offset must still be no greater than the array length.
         string text = Encoding.UTF8.GetString(EncodedData, offset, count);
         // The store runs only after GetString succeeds, so if decoding throws, the slot stays
         // null and the next call retries the same range.
         Cache[index] = text;
         // Returns the instance just stored, so the first caller and every later cache hit for
         // this slot get the same string object.
         return text;
      }

      /// <summary>
      /// Slot 0 opens the byte layout at offset 0, and its 78 bytes end exactly where slot 1
      /// begins.
      /// </summary>
      public static string GetString0()
      {
         // The null-coalescing operator reads Cache[0] once. Only a null there leads to Decode, so
         // a second call returns the stored text without touching EncodedData.
         return Cache[0] ?? Decode(0, 0, 78);
      }

      public static string GetString1()
      {
         // Offset 78 is 0 + 78, the end of slot 0. Every later offset is likewise the previous
         // offset plus the previous count: 78 + 32 = 110 for slot 2.
         return Cache[1] ?? Decode(1, 78, 32);
      }

      public static string GetString2()
      {
         // The first argument must equal this getter's own slot. If it named another slot, Decode
         // would fill that slot and leave Cache[2] null, so this getter would decode again on
         // every call.
         return Cache[2] ?? Decode(2, 110, 36);
      }

      public static string GetString3()
      {
         // Covers bytes 146 through 152 inclusive; 146 + 7 = 153 is where slot 4 starts.
         return Cache[3] ?? Decode(3, 146, 7);
      }

      public static string GetString4()
      {
         // Two bytes, 153 and 154, can hold two ASCII chars or one two-byte UTF-8 char, so the
         // decoded Length is 1 or 2.
         return Cache[4] ?? Decode(4, 153, 2);
      }

      public static string GetString5()
      {
         return Cache[5] ?? Decode(5, 155, 8);
      }

      public static string GetString6()
      {
         // 163 + 27 = 190, the single byte that slot 7 reads.
         return Cache[6] ?? Decode(6, 163, 27);
      }

      public static string GetString7()
      {
         // A one-byte range can only decode to one ASCII char, or to U+FFFD if the byte is 0x80 or
         // above, because no multibyte sequence fits in one byte.
         return Cache[7] ?? Decode(7, 190, 1);
      }

      public static string GetString8()
      {
         return Cache[8] ?? Decode(8, 191, 49);
      }

      public static string GetString9()
      {
         // 88 bytes from 240 up to 328, where slot 10 begins.
         return Cache[9] ?? Decode(9, 240, 88);
      }

      public static string GetString10()
      {
         return Cache[10] ?? Decode(10, 328, 13);
      }

      public static string GetString11()
      {
         // Cache is internal, so if other code in the assembly puts a non-null string in slot 11,
         // this getter returns that string and never reads bytes 341 to 398.
         return Cache[11] ?? Decode(11, 341, 57);
      }

      public static string GetString12()
      {
         return Cache[12] ?? Decode(12, 398, 35);
      }

      public static string GetString13()
      {
         // If Cache[13] is later set back to null, the next call decodes bytes 433 to 450 again
         // and refills the slot.
         return Cache[13] ?? Decode(13, 433, 17);
      }

      public static string GetString14()
      {
         return Cache[14] ?? Decode(14, 450, 6);
      }

      public static string GetString15()
      {
         // Reads 456 up to 507; the byte at 507 belongs to slot 16 alone.
         return Cache[15] ?? Decode(15, 456, 51);
      }

      public static string GetString16()
      {
         return Cache[16] ?? Decode(16, 507, 1);
      }

      public static string GetString17()
      {
         // 508 + 66 = 574, the start of slot 18.
         return Cache[17] ?? Decode(17, 508, 66);
      }

      public static string GetString18()
      {
         return Cache[18] ?? Decode(18, 574, 6);
      }

      public static string GetString19()
      {
         return Cache[19] ?? Decode(19, 580, 8);
      }

      public static string GetString20()
      {
         return Cache[20] ?? Decode(20, 588, 8);
      }

      public static string GetString21()
      {
         // Range 596 to 601, five bytes, followed by the two-byte slot 22.
         return Cache[21] ?? Decode(21, 596, 5);
      }

      public static string GetString22()
      {
         return Cache[22] ?? Decode(22, 601, 2);
      }

      public static string GetString23()
      {
         return Cache[23] ?? Decode(23, 603, 11);
      }

      public static string GetString24()
      {
         return Cache[24] ?? Decode(24, 614, 1);
      }

      public static string GetString25()
      {
         // Spans 91 bytes, 615 up to 706. Any non-ASCII char in it uses two to four of those
         // bytes, so the string's Length is at most 91.
         return Cache[25] ?? Decode(25, 615, 91);
      }

      public static string GetString26()
      {
         return Cache[26] ?? Decode(26, 706, 48);
      }

      public static string GetString27()
      {
         return Cache[27] ?? Decode(27, 754, 5);
      }

      public static string GetString28()
      {
         // Once this slot is filled, replacing EncodedData does not change what it returns,
         // because the stored string is returned before EncodedData is read.
         return Cache[28] ?? Decode(28, 759, 39);
      }

      public static string GetString29()
      {
         return Cache[29] ?? Decode(29, 798, 14);
      }

      public static string GetString30()
      {
         return Cache[30] ?? Decode(30, 812, 17);
      }

      public static string GetString31()
      {
         return Cache[31] ?? Decode(31, 829, 2);
      }

      public static string GetString32()
      {
         return Cache[32] ?? Decode(32, 831, 48);
      }

      public static string GetString33()
      {
         // 879 + 47 = 926. Slots 34 and 35 then take 1 and 3 bytes, so slot 36 begins at 930.
         return Cache[33] ?? Decode(33, 879, 47);
      }

      public static string GetString34()
      {
         return Cache[34] ?? Decode(34, 926, 1);
      }

      public static string GetString35()
      {
         return Cache[35] ?? Decode(35, 927, 3);
      }

      public static string GetString36()
      {
         return Cache[36] ?? Decode(36, 930, 44);
      }

      public static string GetString37()
      {
         // 974 + 49 = 1023. Slots 38 and 39 then each take one byte, at 1023 and 1024.
         return Cache[37] ?? Decode(37, 974, 49);
      }

      public static string GetString38()
      {
         return Cache[38] ?? Decode(38, 1023, 1);
      }

      public static string GetString39()
      {
         return Cache[39] ?? Decode(39, 1024, 1);
      }

      public static string GetString40()
      {
         // 69 bytes from 1025 up to 1094.
         return Cache[40] ?? Decode(40, 1025, 69);
      }

      public static string GetString41()
      {
         return Cache[41] ?? Decode(41, 1094, 1);
      }

      public static string GetString42()
      {
         return Cache[42] ?? Decode(42, 1095, 15);
      }

      public static string GetString43()
      {
         return Cache[43] ?? Decode(43, 1110, 61);
      }

      public static string GetString44()
      {
         // 1171 + 54 = 1225, the offset where both slot 45 and slot 46 begin.
         return Cache[44] ?? Decode(44, 1171, 54);
      }

      /// <summary>
      /// The only slot with a zero count, so its range holds no bytes.
      /// </summary>
      public static string GetString45()
      {
         // Count 0 yields an empty string, which is still non-null. It is stored like any other
         // result, so later calls return it from Cache[45] without a second decode.
         return Cache[45] ?? Decode(45, 1225, 0);
      }

      public static string GetString46()
      {
         // Shares offset 1225 with slot 45 because that slot consumed no bytes; this range runs
         // from 1225 to 1292.
         return Cache[46] ?? Decode(46, 1225, 67);
      }

      public static string GetString47()
      {
         return Cache[47] ?? Decode(47, 1292, 22);
      }

      public static string GetString48()
      {
         return Cache[48] ?? Decode(48, 1314, 52);
      }

      public static string GetString49()
      {
         return Cache[49] ?? Decode(49, 1366, 1);
      }

      public static string GetString50()
      {
         // 1367 + 46 = 1413, the start of the 143-byte slot 51.
         return Cache[50] ?? Decode(50, 1367, 46);
      }

      public static string GetString51()
      {
         // 143 bytes from 1413 to 1556, decoded in a single GetString call just like the short
         // ranges.
         return Cache[51] ?? Decode(51, 1413, 143);
      }

      public static string GetString52()
      {
         return Cache[52] ?? Decode(52, 1556, 50);
      }

      public static string GetString53()
      {
         // The longest range in the table, 167 bytes from 1606 to 1773.
         return Cache[53] ?? Decode(53, 1606, 167);
      }

      public static string GetString54()
      {
         return Cache[54] ?? Decode(54, 1773, 34);
      }

      public static string GetString55()
      {
         return Cache[55] ?? Decode(55, 1807, 38);
      }

      public static string GetString56()
      {
         // Slots 56 to 59 take one consecutive byte each, at 1845, 1846, 1847 and 1848. Each keeps
         // its own cache entry, so decoding one does not fill the others.
         return Cache[56] ?? Decode(56, 1845, 1);
      }

      public static string GetString57()
      {
         return Cache[57] ?? Decode(57, 1846, 1);
      }

      public static string GetString58()
      {
         return Cache[58] ?? Decode(58, 1847, 1);
      }

      public static string GetString59()
      {
         return Cache[59] ?? Decode(59, 1848, 1);
      }

      public static string GetString60()
      {
         // After that one-byte run, 1849 + 41 = 1890 is where slot 61 starts.
         return Cache[60] ?? Decode(60, 1849, 41);
      }

      public static string GetString61()
      {
         return Cache[61] ?? Decode(61, 1890, 11);
      }

      public static string GetString62()
      {
         return Cache[62] ?? Decode(62, 1901, 2);
      }

      public static string GetString63()
      {
         // 78 bytes from 1903 up to 1981.
         return Cache[63] ?? Decode(63, 1903, 78);
      }

      public static string GetString64()
      {
         return Cache[64] ?? Decode(64, 1981, 3);
      }

      public static string GetString65()
      {
         return Cache[65] ?? Decode(65, 1984, 39);
      }

      public static string GetString66()
      {
         return Cache[66] ?? Decode(66, 2023, 18);
      }

      public static string GetString67()
      {
         return Cache[67] ?? Decode(67, 2041, 11);
      }

      public static string GetString68()
      {
         return Cache[68] ?? Decode(68, 2052, 25);
      }

      public static string GetString69()
      {
         // 2077 + 65 = 2142, the start of the run of two-byte ranges in slots 70 to 76.
         return Cache[69] ?? Decode(69, 2077, 65);
      }

      public static string GetString70()
      {
         // Slots 70 to 76 start at 2142, 2144 and so on up to 2154; slot 77 then begins at 2154 +
         // 2 = 2156.
         return Cache[70] ?? Decode(70, 2142, 2);
      }

      public static string GetString71()
      {
         return Cache[71] ?? Decode(71, 2144, 2);
      }

      public static string GetString72()
      {
         return Cache[72] ?? Decode(72, 2146, 2);
      }

      public static string GetString73()
      {
         return Cache[73] ?? Decode(73, 2148, 2);
      }

      public static string GetString74()
      {
         return Cache[74] ?? Decode(74, 2150, 2);
      }

      public static string GetString75()
      {
         return Cache[75] ?? Decode(75, 2152, 2);
      }

      public static string GetString76()
      {
         return Cache[76] ?? Decode(76, 2154, 2);
      }

      public static string GetString77()
      {
         // 2156 + 14 = 2170. Slot 78 then takes the single byte at 2170.
         return Cache[77] ?? Decode(77, 2156, 14);
      }

      public static string GetString78()
      {
         return Cache[78] ?? Decode(78, 2170, 1);
      }

      public static string GetString79()
      {
         // 74 bytes from 2171 up to 2245.
         return Cache[79] ?? Decode(79, 2171, 74);
      }

      public static string GetString80()
      {
         return Cache[80] ?? Decode(80, 2245, 30);
      }

      public static string GetString81()
      {
         return Cache[81] ?? Decode(81, 2275, 50);
      }

      public static string GetString82()
      {
         return Cache[82] ?? Decode(82, 2325, 52);
      }

      public static string GetString83()
      {
         return Cache[83] ?? Decode(83, 2377, 33);
      }

      public static string GetString84()
      {
         // 105 bytes from 2410 end at 2515, the start of slot 85.
         return Cache[84] ?? Decode(84, 2410, 105);
      }

      public static string GetString85()
      {
         return Cache[85] ?? Decode(85, 2515, 14);
      }

      public static string GetString86()
      {
         return Cache[86] ?? Decode(86, 2529, 20);
      }

      public static string GetString87()
      {
         return Cache[87] ?? Decode(87, 2549, 31);
      }

      public static string GetString88()
      {
         // Slots 88 through 96 each read one byte, from 2580 up to 2588. The run ends at 2589,
         // where slot 97's 20-byte range begins.
         return Cache[88] ?? Decode(88, 2580, 1);
      }

      public static string GetString89()
      {
         return Cache[89] ?? Decode(89, 2581, 1);
      }

      public static string GetString90()
      {
         return Cache[90] ?? Decode(90, 2582, 1);
      }

      public static string GetString91()
      {
         return Cache[91] ?? Decode(91, 2583, 1);
      }

      public static string GetString92()
      {
         return Cache[92] ?? Decode(92, 2584, 1);
      }

      public static string GetString93()
      {
         return Cache[93] ?? Decode(93, 2585, 1);
      }

      public static string GetString94()
      {
         return Cache[94] ?? Decode(94, 2586, 1);
      }

      public static string GetString95()
      {
         return Cache[95] ?? Decode(95, 2587, 1);
      }

      public static string GetString96()
      {
         return Cache[96] ?? Decode(96, 2588, 1);
      }

      public static string GetString97()
      {
         // Starts at 2589, right after the one-byte run, and ends at 2609.
         return Cache[97] ?? Decode(97, 2589, 20);
      }

      public static string GetString98()
      {
         return Cache[98] ?? Decode(98, 2609, 35);
      }

      public static string GetString99()
      {
         return Cache[99] ?? Decode(99, 2644, 40);
      }

      public static string GetString100()
      {
         return Cache[100] ?? Decode(100, 2684, 4);
      }

      public static string GetString101()
      {
         return Cache[101] ?? Decode(101, 2688, 38);
      }

      public static string GetString102()
      {
         return Cache[102] ?? Decode(102, 2726, 33);
      }

      public static string GetString103()
      {
         return Cache[103] ?? Decode(103, 2759, 39);
      }

      public static string GetString104()
      {
         return Cache[104] ?? Decode(104, 2798, 34);
      }

      public static string GetString105()
      {
         // 50 bytes from 2832 up to 2882.
         return Cache[105] ?? Decode(105, 2832, 50);
      }

      public static string GetString106()
      {
         return Cache[106] ?? Decode(106, 2882, 8);
      }

      public static string GetString107()
      {
         return Cache[107] ?? Decode(107, 2890, 26);
      }

      public static string GetString108()
      {
         return Cache[108] ?? Decode(108, 2916, 5);
      }

      public static string GetString109()
      {
         return Cache[109] ?? Decode(109, 2921, 31);
      }

      public static string GetString110()
      {
         return Cache[110] ?? Decode(110, 2952, 20);
      }

      public static string GetString111()
      {
         return Cache[111] ?? Decode(111, 2972, 41);
      }

      public static string GetString112()
      {
         // Slots 112 to 114 take 1, 2 and 1 bytes at 3013, 3014 and 3016, so slot 115 begins at
         // 3017.
         return Cache[112] ?? Decode(112, 3013, 1);
      }

      public static string GetString113()
      {
         return Cache[113] ?? Decode(113, 3014, 2);
      }

      public static string GetString114()
      {
         return Cache[114] ?? Decode(114, 3016, 1);
      }

      public static string GetString115()
      {
         // 83 bytes from 3017 to 3100. Slots 116 to 118 follow with 2, 1 and 1 bytes, ending at
         // 3104.
         return Cache[115] ?? Decode(115, 3017, 83);
      }

      public static string GetString116()
      {
         return Cache[116] ?? Decode(116, 3100, 2);
      }

      public static string GetString117()
      {
         return Cache[117] ?? Decode(117, 3102, 1);
      }

      public static string GetString118()
      {
         return Cache[118] ?? Decode(118, 3103, 1);
      }

      public static string GetString119()
      {
         return Cache[119] ?? Decode(119, 3104, 27);
      }

      public static string GetString120()
      {
         return Cache[120] ?? Decode(120, 3131, 10);
      }

      public static string GetString121()
      {
         return Cache[121] ?? Decode(121, 3141, 1);
      }

      public static string GetString122()
      {
         return Cache[122] ?? Decode(122, 3142, 4);
      }

      public static string GetString123()
      {
         // 90 bytes from 3146 up to 3236.
         return Cache[123] ?? Decode(123, 3146, 90);
      }

      public static string GetString124()
      {
         return Cache[124] ?? Decode(124, 3236, 43);
      }

      public static string GetString125()
      {
         return Cache[125] ?? Decode(125, 3279, 17);
      }

      public static string GetString126()
      {
         return Cache[126] ?? Decode(126, 3296, 19);
      }

      public static string GetString127()
      {
         return Cache[127] ?? Decode(127, 3315, 47);
      }

      public static string GetString128()
      {
         return Cache[128] ?? Decode(128, 3362, 8);
      }

      public static string GetString129()
      {
         return Cache[129] ?? Decode(129, 3370, 74);
      }

      public static string GetString130()
      {
         return Cache[130] ?? Decode(130, 3444, 48);
      }

      public static string GetString131()
      {
         // 3492 + 68 = 3560, the start of slot 132.
         return Cache[131] ?? Decode(131, 3492, 68);
      }

      public static string GetString132()
      {
         return Cache[132] ?? Decode(132, 3560, 39);
      }

      public static string GetString133()
      {
         return Cache[133] ?? Decode(133, 3599, 33);
      }

      public static string GetString134()
      {
         // 72 bytes from 3632 up to 3704.
         return Cache[134] ?? Decode(134, 3632, 72);
      }

      public static string GetString135()
      {
         return Cache[135] ?? Decode(135, 3704, 45);
      }

      public static string GetString136()
      {
         return Cache[136] ?? Decode(136, 3749, 38);
      }

      public static string GetString137()
      {
         return Cache[137] ?? Decode(137, 3787, 46);
      }

      public static string GetString138()
      {
         return Cache[138] ?? Decode(138, 3833, 40);
      }

      public static string GetString139()
      {
         return Cache[139] ?? Decode(139, 3873, 35);
      }

      public static string GetString140()
      {
         return Cache[140] ?? Decode(140, 3908, 45);
      }

      public static string GetString141()
      {
         // A 21-byte range, 3953 to 3974.
         return Cache[141] ?? Decode(141, 3953, 21);
      }

      public static string GetString142()
      {
         return Cache[142] ?? Decode(142, 3974, 47);
      }

      public static string GetString143()
      {
         return Cache[143] ?? Decode(143, 4021, 22);
      }

      public static string GetString144()
      {
         return Cache[144] ?? Decode(144, 4043, 34);
      }

      public static string GetString145()
      {
         return Cache[145] ?? Decode(145, 4077, 41);
      }

      public static string GetString146()
      {
         return Cache[146] ?? Decode(146, 4118, 15);
      }

      public static string GetString147()
      {
         // 4133 + 56 = 4189. Slots 148 and 149 then take 15 bytes each, at 4189 and 4204.
         return Cache[147] ?? Decode(147, 4133, 56);
      }

      public static string GetString148()
      {
         return Cache[148] ?? Decode(148, 4189, 15);
      }

      public static string GetString149()
      {
         return Cache[149] ?? Decode(149, 4204, 15);
      }

      public static string GetString150()
      {
         return Cache[150] ?? Decode(150, 4219, 47);
      }

      public static string GetString151()
      {
         return Cache[151] ?? Decode(151, 4266, 61);
      }

      public static string GetString152()
      {
         return Cache[152] ?? Decode(152, 4327, 6);
      }

      public static string GetString153()
      {
         // 54 bytes from 4333 up to 4387.
         return Cache[153] ?? Decode(153, 4333, 54);
      }

      public static string GetString154()
      {
         return Cache[154] ?? Decode(154, 4387, 43);
      }

      public static string GetString155()
      {
         return Cache[155] ?? Decode(155, 4430, 17);
      }

      public static string GetString156()
      {
         return Cache[156] ?? Decode(156, 4447, 19);
      }

      public static string GetString157()
      {
         return Cache[157] ?? Decode(157, 4466, 28);
      }

      public static string GetString158()
      {
         // 4494 + 58 = 4552, the start of the six-byte slot 159.
         return Cache[158] ?? Decode(158, 4494, 58);
      }

      public static string GetString159()
      {
         return Cache[159] ?? Decode(159, 4552, 6);
      }

      public static string GetString160()
      {
         return Cache[160] ?? Decode(160, 4558, 51);
      }

      public static string GetString161()
      {
         return Cache[161] ?? Decode(161, 4609, 42);
      }

      public static string GetString162()
      {
         return Cache[162] ?? Decode(162, 4651, 72);
      }

      public static string GetString163()
      {
         return Cache[163] ?? Decode(163, 4723, 56);
      }

      public static string GetString164()
      {
         // 73 bytes from 4779 up to 4852.
         return Cache[164] ?? Decode(164, 4779, 73);
      }

      public static string GetString165()
      {
         return Cache[165] ?? Decode(165, 4852, 41);
      }

      public static string GetString166()
      {
         return Cache[166] ?? Decode(166, 4893, 13);
      }

      public static string GetString167()
      {
         return Cache[167] ?? Decode(167, 4906, 45);
      }

      public static string GetString168()
      {
         return Cache[168] ?? Decode(168, 4951, 31);
      }

      public static string GetString169()
      {
         // A single byte at 4982; slot 170 begins at 4983.
         return Cache[169] ?? Decode(169, 4982, 1);
      }

      public static string GetString170()
      {
         return Cache[170] ?? Decode(170, 4983, 27);
      }

      public static string GetString171()
      {
         return Cache[171] ?? Decode(171, 5010, 40);
      }

      public static string GetString172()
      {
         return Cache[172] ?? Decode(172, 5050, 25);
      }

      public static string GetString173()
      {
         return Cache[173] ?? Decode(173, 5075, 23);
      }

      public static string GetString174()
      {
         return Cache[174] ?? Decode(174, 5098, 12);
      }

      public static string GetString175()
      {
         return Cache[175] ?? Decode(175, 5110, 18);
      }

      public static string GetString176()
      {
         return Cache[176] ?? Decode(176, 5128, 7);
      }

      public static string GetString177()
      {
         return Cache[177] ?? Decode(177, 5135, 27);
      }

      public static string GetString178()
      {
         // 97 bytes from 5162 up to 5259, followed by the two-byte slot 179.
         return Cache[178] ?? Decode(178, 5162, 97);
      }

      public static string GetString179()
      {
         return Cache[179] ?? Decode(179, 5259, 2);
      }

      public static string GetString180()
      {
         return Cache[180] ?? Decode(180, 5261, 65);
      }

      public static string GetString181()
      {
         // 117 bytes from 5326 up to 5443.
         return Cache[181] ?? Decode(181, 5326, 117);
      }

      public static string GetString182()
      {
         return Cache[182] ?? Decode(182, 5443, 2);
      }

      public static string GetString183()
      {
         return Cache[183] ?? Decode(183, 5445, 93);
      }

      public static string GetString184()
      {
         return Cache[184] ?? Decode(184, 5538, 2);
      }

      public static string GetString185()
      {
         // 121 bytes from 5540 up to 5661.
         return Cache[185] ?? Decode(185, 5540, 121);
      }

      public static string GetString186()
      {
         return Cache[186] ?? Decode(186, 5661, 90);
      }

      public static string GetString187()
      {
         return Cache[187] ?? Decode(187, 5751, 89);
      }

      public static string GetString188()
      {
         // 5840 + 92 = 5932, the start of slot 189.
         return Cache[188] ?? Decode(188, 5840, 92);
      }

      public static string GetString189()
      {
         return Cache[189] ?? Decode(189, 5932, 67);
      }

      public static string GetString190()
      {
         return Cache[190] ?? Decode(190, 5999, 71);
      }

      public static string GetString191()
      {
         return Cache[191] ?? Decode(191, 6070, 82);
      }

      public static string GetString192()
      {
         return Cache[192] ?? Decode(192, 6152, 75);
      }

      public static string GetString193()
      {
         return Cache[193] ?? Decode(193, 6227, 57);
      }

      public static string GetString194()
      {
         // Two bytes at 6284, between a 57-byte range before it and a 90-byte range after it.
         return Cache[194] ?? Decode(194, 6284, 2);
      }

      public static string GetString195()
      {
         return Cache[195] ?? Decode(195, 6286, 90);
      }

      public static string GetString196()
      {
         return Cache[196] ?? Decode(196, 6376, 59);
      }

      public static string GetString197()
      {
         // 84 bytes from 6435 up to 6519.
         return Cache[197] ?? Decode(197, 6435, 84);
      }

      public static string GetString198()
      {
         return Cache[198] ?? Decode(198, 6519, 8);
      }

      public static string GetString199()
      {
         return Cache[199] ?? Decode(199, 6527, 42);
      }

      public static string GetString200()
      {
         return Cache[200] ?? Decode(200, 6569, 49);
      }

      public static string GetString201()
      {
         return Cache[201] ?? Decode(201, 6618, 37);
      }

      public static string GetString202()
      {
         return Cache[202] ?? Decode(202, 6655, 11);
      }

      public static string GetString203()
      {
         // Slots 203 and 204 take two bytes each, at 6666 and 6668. Slots 205 to 211 follow with
         // ranges of 3 to 6 bytes, up to 6698.
         return Cache[203] ?? Decode(203, 6666, 2);
      }

      public static string GetString204()
      {
         return Cache[204] ?? Decode(204, 6668, 2);
      }

      public static string GetString205()
      {
         return Cache[205] ?? Decode(205, 6670, 5);
      }

      public static string GetString206()
      {
         return Cache[206] ?? Decode(206, 6675, 3);
      }

      public static string GetString207()
      {
         return Cache[207] ?? Decode(207, 6678, 3);
      }

      public static string GetString208()
      {
         return Cache[208] ?? Decode(208, 6681, 3);
      }

      public static string GetString209()
      {
         return Cache[209] ?? Decode(209, 6684, 4);
      }

      public static string GetString210()
      {
         return Cache[210] ?? Decode(210, 6688, 6);
      }

      public static string GetString211()
      {
         return Cache[211] ?? Decode(211, 6694, 4);
      }

      public static string GetString212()
      {
         // 33 bytes from 6698 up to 6731.
         return Cache[212] ?? Decode(212, 6698, 33);
      }

      public static string GetString213()
      {
         return Cache[213] ?? Decode(213, 6731, 48);
      }

      public static string GetString214()
      {
         return Cache[214] ?? Decode(214, 6779, 48);
      }

      public static string GetString215()
      {
         return Cache[215] ?? Decode(215, 6827, 33);
      }

      public static string GetString216()
      {
         return Cache[216] ?? Decode(216, 6860, 6);
      }

      public static string GetString217()
      {
         // A single byte at 6866, between a 6-byte and a 32-byte range.
         return Cache[217] ?? Decode(217, 6866, 1);
      }

      public static string GetString218()
      {
         return Cache[218] ?? Decode(218, 6867, 32);
      }

      public static string GetString219()
      {
         return Cache[219] ?? Decode(219, 6899, 7);
      }

      public static string GetString220()
      {
         return Cache[220] ?? Decode(220, 6906, 6);
      }

      public static string GetString221()
      {
         return Cache[221] ?? Decode(221, 6912, 7);
      }

      public static string GetString222()
      {
         // 10 bytes from 6919 up to 6929, with 7-byte ranges on both sides.
         return Cache[222] ?? Decode(222, 6919, 10);
      }

      public static string GetString223()
      {
         return Cache[223] ?? Decode(223, 6929, 7);
      }

      public static string GetString224()
      {
         return Cache[224] ?? Decode(224, 6936, 7);
      }

      public static string GetString225()
      {
         return Cache[225] ?? Decode(225, 6943, 7);
      }

      public static string GetString226()
      {
         return Cache[226] ?? Decode(226, 6950, 3);
      }

      public static string GetString227()
      {
         return Cache[227] ?? Decode(227, 6953, 9);
      }

      public static string GetString228()
      {
         // 6962 + 26 = 6988, the start of slot 229.
         return Cache[228] ?? Decode(228, 6962, 26);
      }

      public static string GetString229()
      {
         return Cache[229] ?? Decode(229, 6988, 27);
      }

      public static string GetString230()
      {
         return Cache[230] ?? Decode(230, 7015, 24);
      }

      public static string GetString231()
      {
         return Cache[231] ?? Decode(231, 7039, 8);
      }

      public static string GetString232()
      {
         return Cache[232] ?? Decode(232, 7047, 16);
      }

      public static string GetString233()
      {
         // 73 bytes from 7063 up to 7136.
         return Cache[233] ?? Decode(233, 7063, 73);
      }

      public static string GetString234()
      {
         return Cache[234] ?? Decode(234, 7136, 86);
      }

      public static string GetString235()
      {
         return Cache[235] ?? Decode(235, 7222, 62);
      }

      public static string GetString236()
      {
         return Cache[236] ?? Decode(236, 7284, 21);
      }

      public static string GetString237()
      {
         return Cache[237] ?? Decode(237, 7305, 29);
      }

      public static string GetString238()
      {
         return Cache[238] ?? Decode(238, 7334, 5);
      }

      public static string GetString239()
      {
         // 145 bytes from 7339 up to 7484, between two 5-byte slots.
         return Cache[239] ?? Decode(239, 7339, 145);
      }

      public static string GetString240()
      {
         return Cache[240] ?? Decode(240, 7484, 5);
      }

      public static string GetString241()
      {
         // 148 bytes from 7489 up to 7637, the second-longest range after slot 53's 167.
         return Cache[241] ?? Decode(241, 7489, 148);
      }

      public static string GetString242()
      {
         return Cache[242] ?? Decode(242, 7637, 2);
      }

      public static string GetString243()
      {
         return Cache[243] ?? Decode(243, 7639, 36);
      }

      public static string GetString244()
      {
         return Cache[244] ?? Decode(244, 7675, 2);
      }

      public static string GetString245()
      {
         return Cache[245] ?? Decode(245, 7677, 16);
      }

      public static string GetString246()
      {
         // 7693 + 57 = 7750, the start of the two-byte slot 247.
         return Cache[246] ?? Decode(246, 7693, 57);
      }

      public static string GetString247()
      {
         return Cache[247] ?? Decode(247, 7750, 2);
      }

      public static string GetString248()
      {
         return Cache[248] ?? Decode(248, 7752, 11);
      }

      public static string GetString249()
      {
         return Cache[249] ?? Decode(249, 7763, 66);
      }

      public static string GetString250()
      {
         // 75 bytes from 7829 up to 7904.
         return Cache[250] ?? Decode(250, 7829, 75);
      }

      public static string GetString251()
      {
         return Cache[251] ?? Decode(251, 7904, 43);
      }

      public static string GetString252()
      {
         return Cache[252] ?? Decode(252, 7947, 3);
      }

      public static string GetString253()
      {
         return Cache[253] ?? Decode(253, 7950, 32);
      }

      public static string GetString254()
      {
         return Cache[254] ?? Decode(254, 7982, 2);
      }

      public static string GetString255()
      {
         return Cache[255] ?? Decode(255, 7984, 19);
      }

      public static string GetString256()
      {
         // 8003 + 7 = 8010, the start of slot 257.
         return Cache[256] ?? Decode(256, 8003, 7);
      }

      public static string GetString257()
      {
         return Cache[257] ?? Decode(257, 8010, 13);
      }

      public static string GetString258()
      {
         // Slots 258 to 261 take four bytes each, at 8023, 8027, 8031 and 8035; slot 262 follows
         // at 8039.
         return Cache[258] ?? Decode(258, 8023, 4);
      }

      public static string GetString259()
      {
         return Cache[259] ?? Decode(259, 8027, 4);
      }

      public static string GetString260()
      {
         return Cache[260] ?? Decode(260, 8031, 4);
      }

      public static string GetString261()
      {
         return Cache[261] ?? Decode(261, 8035, 4);
      }

      public static string GetString262()
      {
         return Cache[262] ?? Decode(262, 8039, 10);
      }

      public static string GetString263()
      {
         return Cache[263] ?? Decode(263, 8049, 1);
      }

      public static string GetString264()
      {
         return Cache[264] ?? Decode(264, 8050, 33);
      }

      public static string GetString265()
      {
         return Cache[265] ?? Decode(265, 8083, 35);
      }

      public static string GetString266()
      {
         return Cache[266] ?? Decode(266, 8118, 3);
      }

      public static string GetString267()
      {
         // 85 bytes from 8121 up to 8206.
         return Cache[267] ?? Decode(267, 8121, 85);
      }

      public static string GetString268()
      {
         return Cache[268] ?? Decode(268, 8206, 40);
      }

      public static string GetString269()
      {
         return Cache[269] ?? Decode(269, 8246, 4);
      }

      public static string GetString270()
      {
         return Cache[270] ?? Decode(270, 8250, 31);
      }

      public static string GetString271()
      {
         // 8281 + 107 = 8388, the start of slot 272.
         return Cache[271] ?? Decode(271, 8281, 107);
      }

      public static string GetString272()
      {
         return Cache[272] ?? Decode(272, 8388, 6);
      }

      public static string GetString273()
      {
         return Cache[273] ?? Decode(273, 8394, 8);
      }

      public static string GetString274()
      {
         return Cache[274] ?? Decode(274, 8402, 8);
      }

      public static string GetString275()
      {
         return Cache[275] ?? Decode(275, 8410, 29);
      }

      public static string GetString276()
      {
         return Cache[276] ?? Decode(276, 8439, 5);
      }

      public static string GetString277()
      {
         return Cache[277] ?? Decode(277, 8444, 29);
      }

      public static string GetString278()
      {
         return Cache[278] ?? Decode(278, 8473, 21);
      }

      public static string GetString279()
      {
         return Cache[279] ?? Decode(279, 8494, 33);
      }

      public static string GetString280()
      {
         return Cache[280] ?? Decode(280, 8527, 1);
      }

      public static string GetString281()
      {
         // From 8527 up to 8546, slots 280 to 290 take one to three bytes each, eleven short
         // entries in a row.
         return Cache[281] ?? Decode(281, 8528, 3);
      }

      public static string GetString282()
      {
         return Cache[282] ?? Decode(282, 8531, 2);
      }

      public static string GetString283()
      {
         return Cache[283] ?? Decode(283, 8533, 1);
      }

      public static string GetString284()
      {
         return Cache[284] ?? Decode(284, 8534, 2);
      }

      public static string GetString285()
      {
         return Cache[285] ?? Decode(285, 8536, 1);
      }

      public static string GetString286()
      {
         return Cache[286] ?? Decode(286, 8537, 2);
      }

      public static string GetString287()
      {
         return Cache[287] ?? Decode(287, 8539, 1);
      }

      public static string GetString288()
      {
         return Cache[288] ?? Decode(288, 8540, 2);
      }

      public static string GetString289()
      {
         return Cache[289] ?? Decode(289, 8542, 2);
      }

      public static string GetString290()
      {
         return Cache[290] ?? Decode(290, 8544, 2);
      }

      public static string GetString291()
      {
         // 23 bytes from 8546 up to 8569.
         return Cache[291] ?? Decode(291, 8546, 23);
      }

      public static string GetString292()
      {
         return Cache[292] ?? Decode(292, 8569, 11);
      }

      public static string GetString293()
      {
         return Cache[293] ?? Decode(293, 8580, 24);
      }

      public static string GetString294()
      {
         return Cache[294] ?? Decode(294, 8604, 12);
      }

      public static string GetString295()
      {
         return Cache[295] ?? Decode(295, 8616, 18);
      }

      public static string GetString296()
      {
         // Slots 296 to 298 take four bytes each, at 8634, 8638 and 8642.
         return Cache[296] ?? Decode(296, 8634, 4);
      }

      public static string GetString297()
      {
         return Cache[297] ?? Decode(297, 8638, 4);
      }

      public static string GetString298()
      {
         return Cache[298] ?? Decode(298, 8642, 4);
      }

      public static string GetString299()
      {
         return Cache[299] ?? Decode(299, 8646, 10);
      }

      public static string GetString300()
      {
         return Cache[300] ?? Decode(300, 8656, 3);
      }

      public static string GetString301()
      {
         return Cache[301] ?? Decode(301, 8659, 6);
      }

      public static string GetString302()
      {
         // 45 bytes from 8665 up to 8710.
         return Cache[302] ?? Decode(302, 8665, 45);
      }

      public static string GetString303()
      {
         return Cache[303] ?? Decode(303, 8710, 2);
      }

      public static string GetString304()
      {
         return Cache[304] ?? Decode(304, 8712, 13);
      }

      public static string GetString305()
      {
         return Cache[305] ?? Decode(305, 8725, 33);
      }

      public static string GetString306()
      {
         return Cache[306] ?? Decode(306, 8758, 9);
      }

      public static string GetString307()
      {
         return Cache[307] ?? Decode(307, 8767, 17);
      }

      public static string GetString308()
      {
         return Cache[308] ?? Decode(308, 8784, 33);
      }

      public static string GetString309()
      {
         return Cache[309] ?? Decode(309, 8817, 8);
      }

      public static string GetString310()
      {
         return Cache[310] ?? Decode(310, 8825, 21);
      }

      public static string GetString311()
      {
         return Cache[311] ?? Decode(311, 8846, 6);
      }

      public static string GetString312()
      {
         // 8852 + 36 = 8888, the start of slot 313.
         return Cache[312] ?? Decode(312, 8852, 36);
      }

      public static string GetString313()
      {
         return Cache[313] ?? Decode(313, 8888, 10);
      }

      public static string GetString314()
      {
         return Cache[314] ?? Decode(314, 8898, 4);
      }

      public static string GetString315()
      {
         return Cache[315] ?? Decode(315, 8902, 46);
      }

      public static string GetString316()
      {
         // 70 bytes from 8948 up to 9018.
         return Cache[316] ?? Decode(316, 8948, 70);
      }

      public static string GetString317()
      {
         return Cache[317] ?? Decode(317, 9018, 7);
      }

      public static string GetString318()
      {
         // Slots 318 to 320 take four bytes each, at 9025, 9029 and 9033; slot 321 follows at
         // 9037.
         return Cache[318] ?? Decode(318, 9025, 4);
      }

      public static string GetString319()
      {
         return Cache[319] ?? Decode(319, 9029, 4);
      }

      public static string GetString320()
      {
         return Cache[320] ?? Decode(320, 9033, 4);
      }

      public static string GetString321()
      {
         return Cache[321] ?? Decode(321, 9037, 12);
      }

      public static string GetString322()
      {
         return Cache[322] ?? Decode(322, 9049, 25);
      }

      public static string GetString323()
      {
         return Cache[323] ?? Decode(323, 9074, 22);
      }

      public static string GetString324()
      {
         return Cache[324] ?? Decode(324, 9096, 22);
      }

      public static string GetString325()
      {
         return Cache[325] ?? Decode(325, 9118, 24);
      }

      public static string GetString326()
      {
         return Cache[326] ?? Decode(326, 9142, 12);
      }

      public static string GetString327()
      {
         return Cache[327] ?? Decode(327, 9154, 26);
      }

      public static string GetString328()
      {
         // 9180 + 31 = 9211, the start of slot 329.
         return Cache[328] ?? Decode(328, 9180, 31);
      }

      public static string GetString329()
      {
         return Cache[329] ?? Decode(329, 9211, 6);
      }

      public static string GetString330()
      {
         return Cache[330] ?? Decode(330, 9217, 25);
      }

      public static string GetString331()
      {
         return Cache[331] ?? Decode(331, 9242, 13);
      }

      public static string GetString332()
      {
         return Cache[332] ?? Decode(332, 9255, 27);
      }

      public static string GetString333()
      {
         return Cache[333] ?? Decode(333, 9282, 32);
      }

      public static string GetString334()
      {
         return Cache[334] ?? Decode(334, 9314, 25);
      }

      public static string GetString335()
      {
         return Cache[335] ?? Decode(335, 9339, 13);
      }

      public static string GetString336()
      {
         return Cache[336] ?? Decode(336, 9352, 27);
      }

      public static string GetString337()
      {
         return Cache[337] ?? Decode(337, 9379, 32);
      }

      public static string GetString338()
      {
         // 23 bytes from 9411 up to 9434.
         return Cache[338] ?? Decode(338, 9411, 23);
      }

      public static string GetString339()
      {
         return Cache[339] ?? Decode(339, 9434, 5);
      }

      public static string GetString340()
      {
         return Cache[340] ?? Decode(340, 9439, 36);
      }

      public static string GetString341()
      {
         return Cache[341] ?? Decode(341, 9475, 14);
      }

      public static string GetString342()
      {
         return Cache[342] ?? Decode(342, 9489, 14);
      }

      public static string GetString343()
      {
         return Cache[343] ?? Decode(343, 9503, 15);
      }

      public static string GetString344()
      {
         return Cache[344] ?? Decode(344, 9518, 31);
      }

      public static string GetString345()
      {
         return Cache[345] ?? Decode(345, 9549, 33);
      }

      public static string GetString346()
      {
         // 54 bytes from 9582 up to 9636, followed by slot 347's 52 bytes up to 9688.
         return Cache[346] ?? Decode(346, 9582, 54);
      }

      public static string GetString347()
      {
         return Cache[347] ?? Decode(347, 9636, 52);
      }

      public static string GetString348()
      {
         return Cache[348] ?? Decode(348, 9688, 20);
      }

      public static string GetString349()
      {
         return Cache[349] ?? Decode(349, 9708, 14);
      }

      public static string GetString350()
      {
         return Cache[350] ?? Decode(350, 9722, 8);
      }

      public static string GetString351()
      {
         return Cache[351] ?? Decode(351, 9730, 4);
      }

      public static string GetString352()
      {
         // A single byte at 9734.
         return Cache[352] ?? Decode(352, 9734, 1);
      }

      public static string GetString353()
      {
         return Cache[353] ?? Decode(353, 9735, 17);
      }

      public static string GetString354()
      {
         return Cache[354] ?? Decode(354, 9752, 12);
      }

      public static string GetString355()
      {
         // 54 bytes from 9764 up to 9818.
         return Cache[355] ?? Decode(355, 9764, 54);
      }

      public static string GetString356()
      {
         return Cache[356] ?? Decode(356, 9818, 10);
      }

      public static string GetString357()
      {
         return Cache[357] ?? Decode(357, 9828, 27);
      }

      public static string GetString358()
      {
         return Cache[358] ?? Decode(358, 9855, 7);
      }

      public static string GetString359()
      {
         return Cache[359] ?? Decode(359, 9862, 40);
      }

      public static string GetString360()
      {
         // 9902 + 28 = 9930, and slot 361 repeats the 28-byte length, ending at 9958.
         return Cache[360] ?? Decode(360, 9902, 28);
      }

      public static string GetString361()
      {
         return Cache[361] ?? Decode(361, 9930, 28);
      }

      public static string GetString362()
      {
         return Cache[362] ?? Decode(362, 9958, 16);
      }

      /// <summary>
      /// The highest slot index is 363, which is why Cache must have at least 364 entries.
      /// </summary>
      public static string GetString363()
      {
         // The last range, 9974 + 16 = 9990, sets the minimum length of EncodedData.
         return Cache[363] ?? Decode(363, 9974, 16);
      }
   }
}
