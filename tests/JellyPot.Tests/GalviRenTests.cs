/*
 * Exercises the GalviRen utility library through xUnit facts and one theory. The areas covered are
 * string and conversion helpers, Czech date and time parsing, numbers, bits and collections, file
 * and path handling, HTML typography, reflection over property paths, serialization, crypto,
 * sorting by order strings, error collections, lookup lists, log files, XML validation, SQL text
 * building and a small HTML test reporter. Tests that touch disk get a directory from Web.TempDir
 * and delete it at their end, so a failing assertion leaves that directory behind. Several
 * expectations are computed from DateTime.Now at run time, since the code under test resolves
 * relative dates against the current day.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using GalviRen;
using Xunit;

namespace JellyPot.Tests
{
	/// <summary>
	/// The only shared state is the static Win1250 encoding, used to read back files the library
	/// writes in that code page.
	/// </summary>
	public class GalviRenTests
	{
		static readonly Encoding Win1250 = Encoding.GetEncoding("windows-1250");

		/// <summary>
		/// Parses a literal and returns its root element. Malformed text throws XmlException from
		/// LoadXml.
		/// </summary>
		static XmlElement Xml(string xml)
		{
			var d = new XmlDocument();
			d.LoadXml(xml);
			return d.DocumentElement;
		}

		[Fact]
		public void G1_Strings_SubstringsPrefixesSplitsAndTables()
		{
			// A negative start counts from the end and a length of 0 means "to the end". "Hello
			// World" has 11 chars, so -5 starts at index 6, giving "World". A negative length
			// drops chars from the end, so (1, -1) on "Hello" gives "ell".
			Assert.Equal("World", "Hello World".Substring_ext(-5, 0));
			Assert.Equal("ell", "Hello".Substring_ext(1, -1));
			// StartsWith_ext, EndsWith_ext and RemovePrefix ignore case unless Case.Senzitive is
			// passed.
			Assert.True("Hello".StartsWith_ext("hE"));
			Assert.False("Hello".StartsWith_ext("hE", Case.Senzitive));
			Assert.True("file.TXT".EndsWith_ext(".txt"));
			Assert.Equal("name", "prefix_name".RemovePrefix("PREFIX_"));
			Assert.Equal("prefix_name", "prefix_name".RemovePrefix("PREFIX_", Case.Senzitive));
			Assert.Equal("report.csv", "report.txt".ReplaceSuffix(".TXT", ".csv"));
			Assert.Equal(new[] { "a.b", "c" }, "a.b.c".SplitByLast("."));
			Assert.Equal(new[] { "a", "b,c" }, "a,b,c".Split_ext(",", 1));
			Assert.Equal(new[] { "a", "b", "c" }, " a , b ,c".SplitAndTrim(","));
			// An unparsable item becomes 0 instead of throwing, and an empty input yields an empty
			// array, not a single 0.
			Assert.Equal(new[] { 1, 0, 3 }, "1,x,3".SplitToInt(","));
			Assert.Empty("".SplitToInt(","));
			// The result including its suffix must fit 12 chars. "Dlouhý text..." would be 14, so
			// the cut falls back to the previous word.
			Assert.Equal("Dlouhý...", Strings.Shorten("Dlouhý text ke zkrácení", 12, "..."));
			Assert.Equal("000ab", "ab".AlignRight(5, '0'));
			Assert.Equal("abc", "abcdef".AlignLeft(3));
			Assert.Equal("xxx", "x".Repeat(3));
			// Items that are null or only whitespace are skipped, and the rest are trimmed before
			// joining.
			Assert.Equal("a, b", Strings.JoinNonWhite(", ", new[] { " a ", " ", null, "b" }));
			Assert.True("Žluťoučký".Contains("ŽLUŤ", Case.Insenzitive));
			Assert.True(Strings.Compare("ABC", "abc"));
			Assert.False(Strings.Compare("ABC", "abc", false));
			Assert.True(Case.Insenzitive);
			Assert.True("jan.novak@example.cz".IsEmail());
			Assert.False("jan@".IsEmail());
			Assert.False("jan@example.cz.".IsEmail());
			Assert.True(Strings.IsEmailList("a@b.cz, c@d.cz"));

			// A quoted cell keeps its embedded newline, returned as Environment.NewLine. The
			// unquoted \r\n separates rows.
			string[][] t = Strings.ParseExcelTabString("a\t\"x\ny\"\r\nb\tc");
			Assert.Equal(new[] { new[] { "a", "x" + Environment.NewLine + "y" }, new[] { "b", "c" } }, t);
			// Create followed by Parse must reproduce the same jagged array, quoted newline
			// included.
			Assert.Equal(t, Strings.ParseExcelTabString(Strings.CreateExcelTabString(Strings.ParseExcelTabString("a\t\"x\ny\"\r\nb\tc"))));
			Assert.Equal(Strings.CreateExcelTabString(t), Strings.CreateExcelTabString(t));
			// The line starting with '#' and the blank line are skipped. The short last row is
			// padded with "" to the width of the widest row.
			Assert.Equal(new[] { new[] { "a", "b" }, new[] { "c", "" } }, Strings.ParseTabString("# hlavička\na\tb\n\nc"));
		}

		[Fact]
		public void G2_Conv_ValuesAttributesEnumsAndQDates()
		{
			Assert.Equal(12, Conv.ToInt("12"));
			Assert.Equal(-1, Conv.ToInt("x", -1));
			Assert.Equal(5, Conv.ToInt(DBNull.Value, 5));
			Assert.Null(Conv.ToIntNullable(DBNull.Value));
			Assert.True(Conv.ToBool("TRUE"));
			Assert.False(Conv.ToBool("0", true));
			// A space is accepted as thousands separator and a comma as decimal separator.
			// Unparsable text returns the given default.
			Assert.Equal(1234.5m, Conv.ToDec("1 234,5"));
			Assert.Equal(7m, Conv.ToDec("x", 7m));
			Assert.Equal("", Conv.ToStringN(null));

			// The date attribute uses the "d.M.yyyy H:mm:ss" style that Conv.ToDate reads from
			// XML.
			XmlElement el = Xml("<a n=\"7\" b=\"1\" d=\"31.12.2016 23:59:59\" e=\"Wrn\"/>");
			Assert.Equal(7, Conv.ToInt(el, "n"));
			Assert.True(Conv.ToBool(el, "b"));
			Assert.Null(Conv.ToIntNullable(el, "x"));
			Assert.Equal("-", Conv.ToString(el, "x", "-"));
			Assert.Equal(new DateTime(2016, 12, 31, 23, 59, 59), Conv.ToDate(el, "d"));
			Assert.Equal(ErrType.Wrn, Conv.ToEnum<ErrType>(el, "e"));
			Assert.Equal(OrderDirection.Desc, Conv.ToEnum("Desc", OrderDirection.Asc));
			Assert.Equal(OrderDirection.Asc, Conv.ToEnum("bad", OrderDirection.Asc));
			// 5 is not a defined OrderDirection member, so the conversion throws rather than
			// returning an undefined enum value.
			Assert.Throws<InvalidCastException>(() => Conv.ToEnum<OrderDirection>(5));

			DateTime d = new DateTime(2004, 7, 28, 12, 30, 10);
			Assert.Equal(d, Conv.QdateToDate("20040728 12:30:10"));
			Assert.Equal("20040728 12:30:10", Conv.DateToQDateTime(d));
			Assert.Equal("20040728", Conv.DateToQDate(d));
			// QdateToDate accepts only the compact "yyyyMMdd HH:mm:ss" form. Other text gives
			// DateTime.MinValue.
			Assert.Equal(DateTime.MinValue, Conv.QdateToDate("28.7.2004"));
			Assert.Equal("2004-07-28", Conv.ToW3Date(d));
			// Two ints are packed into one long and split back, with the sign of the second
			// surviving the trip.
			Assert.Equal(new[] { 3, -4 }, Conv.LongToInts(Conv.IntsToLong(3, -4)));
			Assert.Equal(-123456789L, Conv.ByteArrayToLong(Conv.LongToByteArray(-123456789L)));
			Assert.Equal(new[] { 1, -2 }, Conv.ByteArrayToIntArray(Conv.IntAraryToByteArray(new[] { 1, -2 })));
			// Each int is a bit index: bits 0, 1 and 3 give 1 + 2 + 8 = 11, and the repeated 3
			// adds nothing. IsInLong then tests bit 3 of 11.
			Assert.Equal(11L, Conv.IntArrayToLong(new[] { 0, 1, 3, 3 }));
			Assert.True(Conv.IsInLong(11L, 3));
		}

		[Fact]
		public void Conv_CzDate_DayMonthYearAndRelativeDays_GarbageGivesDefault()
		{
			// today is taken once so every relative expectation uses the same day.
			DateTime today = DateTime.Now.Date, def = new DateTime(2000, 1, 1);
			Assert.Equal(new DateTime(2005, 10, 31), Conv.CzDateToDate("31.10.2005"));
			Assert.Equal(new DateTime(2005, 10, 31), Conv.CzDateToDate(" 31/10/2005 "));
			// A date without a year takes the current year, and "+3" or "-2" count days from
			// today.
			Assert.Equal(new DateTime(today.Year, 3, 5), Conv.CzDateToDate("5.3"));
			Assert.Equal(today.AddDays(3), Conv.CzDateToDate("+3"));
			Assert.Equal(today.AddDays(-2), Conv.CzDateToNullableDate("-2"));
			// Day 32 is invalid and yields the passed default. Without a default, unparsable text
			// gives MinValue, and the nullable variant gives null.
			Assert.Equal(def, Conv.CzDateToDate("32.1.2005", def));
			Assert.Equal(DateTime.MinValue, Conv.CzDateToDate("zítra"));
			Assert.Null(Conv.CzDateToNullableDate("x"));
			// Time parts may have one digit, and seconds may be omitted.
			Assert.Equal(new DateTime(2005, 2, 2, 1, 2, 3), Conv.CzDateTimeToDateTime("2.2.2005 1:2:3"));
			Assert.Equal(new DateTime(2005, 2, 2, 0, 30, 0), Conv.CzDateTimeToDateTime("2.2.2005 0:30"));
			Assert.Equal(DateTime.MinValue, Conv.CzDateTimeToDateTime("x 1:00"));
		}

		[Fact]
		public void Conv_CzCas_HoursDecimalsMinutesSeconds_BadMinutesRejected()
		{
			TimeSpan def = TimeSpan.FromMinutes(-1);
			Assert.Equal(new TimeSpan(1, 35, 0), Conv.CzCasToTime("1:35"));
			// A dot or comma makes the number decimal hours, so 1.5 becomes 1:30.
			Assert.Equal(new TimeSpan(1, 30, 0), Conv.CzCasToTime("1.5"));
			Assert.Equal(new TimeSpan(1, 30, 0), Conv.CzCasToTime("1,5"));
			Assert.Equal(new TimeSpan(-2, 0, 0), Conv.CzCasToTime("-2"));
			// The minus applies to the whole value even when hours are 0, so "-0:30" is minus 30
			// minutes.
			Assert.Equal(new TimeSpan(0, 0, -30, 0), Conv.CzCasToTime("-0:30"));
			// The fractional seconds ",5" add 500 ms.
			Assert.Equal(new TimeSpan(0, 1, 2, 3, 500), Conv.CzCasToTime("1:02:03,5"));
			// Minutes above 59 and seconds above 59 are rejected and return the default. Text that
			// is not a time gives TimeSpan.Zero.
			Assert.Equal(def, Conv.CzCasToTime("1:75", def));
			Assert.Equal(def, Conv.CzCasToTime("1:00:60", def));
			Assert.Equal(TimeSpan.Zero, Conv.CzCasToTime("poledne"));
			// The 24-hour variant also rejects 24:00 and negative values.
			Assert.Equal(new TimeSpan(23, 59, 0), Conv.CzCasToTime24("23:59"));
			Assert.Equal(def, Conv.CzCasToTime24("24:00", def));
			Assert.Equal(def, Conv.CzCasToTime24("-1", def));
		}

		[Fact]
		public void Conv_CzDoba_SmallNumbersAreHours_LargeAreMinutes()
		{
			// Whole numbers are hours while small: "2" gives 120 minutes, but "10" and "-90" are
			// read as minutes. Decimals are always hours, so "2,5" gives 150.
			Assert.Equal(120, Conv.CzDobaToInt("2"));
			Assert.Equal(-60, Conv.CzDobaToInt("-1"));
			Assert.Equal(10, Conv.CzDobaToInt("10"));
			Assert.Equal(-90, Conv.CzDobaToInt("-90"));
			Assert.Equal(150, Conv.CzDobaToInt("2,5"));
			Assert.Equal(30, Conv.CzDobaToInt("0.5"));
			// "h:mm" form is read as hours and minutes, and surrounding spaces and a leading minus
			// are allowed.
			Assert.Equal(90, Conv.CzDobaToInt("1:30"));
			Assert.Equal(-90, Conv.CzDobaToInt(" -1:30 "));
			Assert.Equal(7, Conv.CzDobaToInt("hodina", 7));
			// null gives 0, and unparsable text gives the default.
			Assert.Equal(0, Conv.CzDobaToInt(null));
			// The reverse formatter prints the sign before "h:mm", so -90 becomes "-1:30".
			Assert.Equal("-1:30", DateUtils.DobaToCzDoba(-90));
		}

		[Fact]
		public void G3_NumbersDatesArraysBitsAndTables()
		{
			// The value is clamped into the bounds, and a null bound is open on that side.
			Assert.Equal(10, 15.MoveToInterval(0, 10));
			Assert.Equal(3, Ints.MoveToInterval(5, null, 3));
			Assert.True(Ints.IsInInterval(5, null, (int?)5));
			Assert.Equal(3, Ints.Sum(1, null, 2));
			Assert.Null(Ints.SumN(null, null));
			// Floor-based arithmetic: -1 mod 5 is 4 and -1 div 5 is -1, where C# % and / would
			// give -1 and 0.
			Assert.Equal(4, Ints.MathModulo(-1, 5));
			Assert.Equal(-1, Ints.MathDivision(-1, 5));
			// The rounded parts must sum to the total 10. Plain rounding gives 3+3+3 = 9, and the
			// missing unit goes to 3.4, the item with the largest fraction.
			Assert.Equal(new[] { 4m, 3m, 3m }, Decs.RoundSet(10m, new[] { 3.4m, 3.3m, 3.3m }));
			// SumN skips null and returns the sum of the rest.
			Assert.Equal(2.5m, Decs.SumN(null, 2.5m));

			// 2026-12-10 is a Thursday, so weeks start on Monday the 7th.
			var d = new DateTime(2026, 12, 10, 15, 30, 0);
			Assert.Equal(new DateTime(2026, 12, 7), d.MoveToStartOfWeek());
			Assert.Equal(new DateTime(2026, 12, 7), d.MoveToWeekDay(DayOfWeek.Monday));
			Assert.Equal(new DateTime(2026, 10, 1), d.MoveToStartOfQuarter());
			Assert.Equal(new DateTime(2026, 1, 1), d.MoveToStartOfYear());
			Assert.Equal(new DateTime(2026, 12, 11), DateUtils.MoveToNextMidnightT(d));
			Assert.False(d.IsMidnight());
			// 29 February has no match in 2017 and is clamped to the 28th.
			Assert.Equal(new DateTime(2017, 2, 28), DateUtils.ChangeYear(new DateTime(2016, 2, 29), 2017));
			Assert.Equal(1, DateUtils.GetMonthDiffFloor(new DateTime(2016, 1, 31), new DateTime(2016, 2, 29)));
			// One month and one day rounds up to 2 months in the Ceil variant.
			Assert.Equal(2, DateUtils.GetMonthDiffCeil(new DateTime(2016, 1, 15), new DateTime(2016, 2, 16)));
			Assert.Equal(new DateTime(2024, 3, 31), DateUtils.VelikonocniNedele(2024));
			Assert.Equal(new DateTime(2025, 4, 20), DateUtils.VelikonocniNedele(2025));
			Assert.Equal(2028, DateUtils.GetNextLeapYear(2026));
			// CZdate puts the day first and uses slashes.
			Assert.Equal("10/12/2026", DateUtils.CZdate(d));

			Assert.Equal(1, Arr.IsInOrder(new[] { "a", "b", "c" }, "c", "a"));
			Assert.False(Arr.IsUniqueValues(new[] { 1, 2, 1 }));
			// Only zero bytes at either end are removed. The inner zero stays.
			Assert.Equal(new byte[] { 1, 0, 2 }, Arr.Trim(new byte[] { 0, 1, 0, 2, 0 }));
			// The result keeps the order of the first array, not the second.
			Assert.Equal(new[] { 1, 3 }, Arr.Intersect(new[] { 1, 2, 3 }, new[] { 3, 1 }));
			Assert.True(Arr.IsSameContent(new[] { "A", "b" }, new[] { "B", "a" }, Case.Insenzitive));
			var l = new List<string> { "a" };
			// SetLength pads with the given value, and RemoveAll removes every occurrence of it.
			l.SetLength(3, "-");
			Assert.Equal(new[] { "a", "-", "-" }, l);
			l.RemoveAll("-");
			Assert.Equal("a", l.Join("+"));
			var al = new ArrayList { 1 };
			// ArrayList.IncreaseLength pads with null up to the given count.
			al.IncreaseLength(3);
			Assert.Equal(new object[] { 1, null, null }, al.ToArray());

			// Bits.Bit3 addresses bit index 3, so setting it on 0 gives 8.
			BitFlags f = 0;
			f[Bits.Bit3] = true;
			Assert.Equal(8, (int)f);
			// 5 is binary 101, so Bit2 is set. Adding Bit1 gives 111, which is 7.
			BitFlagsC c = 5;
			Assert.True(c[Bits.Bit2]);
			c[Bits.Bit1] = true;
			Assert.Equal(7, (int)c);
			// FormatP prints all 32 bits in groups of four separated by '-'. Format prints them
			// ungrouped, so -1 becomes 32 ones.
			Assert.Equal("0000-0000-0000-0000-0000-0000-0000-1111", BitUtils.FormatP(15));
			Assert.Equal(new string('1', 32), BitUtils.Format(-1));
			// Five LogRotation values are used in these tests, and the count asserts there are no
			// others.
			Assert.Equal(5, Enums.GetAllValuesOf<LogRotation>().Length);

			// Keys match regardless of case on lookup.
			Hashtable h = Hashtables.CaseInsensitive;
			h["Klic"] = 1;
			Assert.Equal(1, h["KLIC"]);
			var t = new Hashtable2D();
			// Plus adds to an existing cell: r1/c1 becomes 2+3 = 5. Column c1 sums to 5+1.5 = 6.5,
			// row r1 to 5+1 = 6, and the table to 7.5 over two distinct rows.
			t.Plus("r1", "c1", 2);
			t.Plus("r1", "c1", 3);
			t.Plus("r2", "c1", 1.5m);
			t.Plus("r1", "c2", 1);
			Assert.Equal(6.5m, t.SumaInCol("c1"));
			Assert.Equal(6m, t.SumaInRow("r1"));
			Assert.Equal(7.5m, t.Suma());
			Assert.Equal(2, t.Rows.Count);

			// Fields containing the '^' and '#' characters round-trip. The int comes back as "5"
			// and null comes back as "".
			Assert.Equal(new[] { "a^b#c", "5", "" }, HatCoder.Decode(HatCoder.Code("a^b#c", 5, null)));
			// Whitespace-only input is replaced by a visible marker.
			Assert.Equal("-- white --", HUtils.SNullEmpty(" "));
			var tv = new TextIValueCol();
			tv.Add("jedna", 1);
			Assert.Equal(1, tv[0].value);
		}

		[Fact]
		public void G4_FileAndPath_WriteWin1250_ReadTable_UniqueName()
		{
			// Web.TempDir supplies a scratch directory, deleted at the end of this test.
			string dir = Web.TempDir();
			// Doubled separators between parts are collapsed into one.
			string p = PathUtils.CombineS(dir + "/", "/data.txt");
			Assert.Equal(dir + "/data.txt", p);
			// The file is written in Windows-1250. Each char is one byte with no BOM, so the 34
			// chars give the "34 B" asserted below.
			FileUtils.SaveFileContent(p, "# komentář\nJméno\tVěk\nŽofie\t30\nPetr");
			Assert.Equal(FileUtils.FileEncoding.Windows_1250, FileUtils.DetectEncoding(p));
			// The '#' line is skipped and the short "Petr" row is padded with "".
			Assert.Equal(new[] { new[] { "Jméno", "Věk" }, new[] { "Žofie", "30" }, new[] { "Petr", "" } }, ExiUtils.CtiTabSoubor(p));
			Assert.Equal("34 B", FileUtils.FileSizeAsText(p));
			// data.txt exists, so numbering starts at 1 with 4 digits. Once data_0001.txt exists,
			// the next free number is 2. A name that is free is returned unchanged.
			Assert.Equal("data_0001.txt", FileUtils.UniqueFileName(dir, "data.txt", 0, 4));
			File.WriteAllText(Path.Combine(dir, "data_0001.txt"), "");
			Assert.Equal("data_0002.txt", FileUtils.UniqueFileName(dir, "data.txt", 0, 4));
			Assert.Equal("nova.txt", FileUtils.UniqueFileName(dir, "nova.txt", 0, 4));
			Directory.CreateDirectory(Path.Combine(dir, "data"));
			// The existing "data" directory forces the numbered name, here with 2 digits.
			Assert.Equal("data_01", FileUtils.UniqueDirectoryName(dir, "data", 0, 2));
			// "data" and "data_0001" are taken as .txt files, so the name returned, without
			// extension, is data_0002.
			Assert.Equal("data_0002", FileUtils.UniqueDirectoryAndFileName(dir, "data", ".txt", 0, 4));
			File.WriteAllText(Path.Combine(dir, "log_000009.txt"), "");
			File.WriteAllText(Path.Combine(dir, "log_000010.txt"), "");
			// The wildcard pattern selects the highest numbered match, 000010.
			Assert.Equal("log_000010.txt", FileUtils.GetLastNumberedFile(dir + "/log_*.txt"));

			// Without a BOM, UTF-8 is recognised from its multibyte sequences. Encoding.UTF8
			// writes a BOM, which is reported separately.
			File.WriteAllText(Path.Combine(dir, "u.txt"), "Žluťoučký", new UTF8Encoding(false));
			Assert.Equal(FileUtils.FileEncoding.Utf8, FileUtils.DetectEncoding(Path.Combine(dir, "u.txt")));
			File.WriteAllText(Path.Combine(dir, "b.txt"), "abc", Encoding.UTF8);
			Assert.Equal(FileUtils.FileEncoding.Utf8_bom, FileUtils.DetectEncoding(Path.Combine(dir, "b.txt")));
			// A missing file throws instead of returning a default encoding.
			Assert.Throws<FileNotFoundException>(() => FileUtils.DetectEncoding(Path.Combine(dir, "none.txt")));

			var x = new XmlDocument();
			x.LoadXml("<a><b/></a>");
			// The last argument turns on indentation, which puts the child on a new line indented
			// by two spaces.
			ExiUtils.SaveXmlToFile(x, Path.Combine(dir, "x.xml"), true);
			Assert.Contains("<a>" + Environment.NewLine + "  <b />", File.ReadAllText(Path.Combine(dir, "x.xml")));

			var output = new MemoryStream();
			// Buffer 4, start at offset 2, and a negative end of -2 stops two bytes before the
			// end. "0123456789" thus yields "234567".
			FileUtils.Pipe(new MemoryStream(Encoding.ASCII.GetBytes("0123456789")), output, 4, 2, -2);
			Assert.Equal("234567", Encoding.ASCII.GetString(output.ToArray()));
			output = new MemoryStream();
			// ShortReads returns at most 3 bytes per call, so Pipe must keep reading until the
			// stream is empty.
			FileUtils.Pipe(new ShortReads(Encoding.ASCII.GetBytes("0123456789")), output, 4);
			Assert.Equal("0123456789", Encoding.ASCII.GetString(output.ToArray()));
			File.WriteAllText(Path.Combine(dir, "digits.txt"), "0123456789");
			File.WriteAllText(Path.Combine(dir, "to.txt"), "abcdefghij");
			// Copies bytes 2 up to 5, exclusive, into to.txt. The old ten-char content is gone
			// entirely, so the target is replaced, not patched.
			FileUtils.Pipe(Path.Combine(dir, "digits.txt"), Path.Combine(dir, "to.txt"), 2, 5);
			Assert.Equal("234", File.ReadAllText(Path.Combine(dir, "to.txt")));
			// TempName returns a fresh path inside dir with the .tmp extension, without creating
			// the file.
			string tmp = FileUtils.TempName(dir, "tmp");
			Assert.True(tmp.StartsWith(dir) && tmp.EndsWith(".tmp") && !File.Exists(tmp));
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// A stream that, like a network stream, returns fewer bytes than asked for before its end.
		/// </summary>
		sealed class ShortReads : MemoryStream
		{
			/// <summary>
			/// Wraps the given bytes as the stream's content.
			/// </summary>
			public ShortReads(byte[] data) : base(data) { }
			/// <summary>
			/// Caps every read at 3 bytes, however large the request.
			/// </summary>
			public override int Read(byte[] buffer, int offset, int count) { return base.Read(buffer, offset, Math.Min(count, 3)); }
		}

		[Fact]
		public void FileUtils_SizeText_ParsedSizes_FileTypes()
		{
			Assert.Equal("500 B", FileUtils.FileSizeAsText(500));
			// 1000 B already shows as "1 kB", and 2048 B as "2 kB". Megabytes get one decimal
			// place.
			Assert.Equal("1 kB", FileUtils.FileSizeAsText(1000));
			Assert.Equal("2 kB", FileUtils.FileSizeAsText(2048));
			Assert.Equal("5.0 MB", FileUtils.FileSizeAsText(5 * 1024 * 1024));
			Assert.Equal("100 B", FileUtils.FileSizeAsText(10, 100));
			// Units are binary multiples: "2 kB" is 2048. "*" and "0" mean 0.
			Assert.Equal(2048, FileUtils.ParseFileSize("2 kB"));
			Assert.Equal(3 * 1024 * 1024, FileUtils.ParseFileSize("3MB"));
			Assert.Equal(0, FileUtils.ParseFileSize("*"));
			Assert.Equal(0, FileUtils.ParseFileSize("0"));
			// A bare number other than 0, a lowercase "kb" and blank text are all rejected with
			// ArgumentException.
			Assert.Throws<ArgumentException>(() => FileUtils.ParseFileSize("12"));
			Assert.Throws<ArgumentException>(() => FileUtils.ParseFileSize("2 kb"));
			Assert.Throws<ArgumentException>(() => FileUtils.ParseFileSize(" "));
			// Extensions match case-insensitively, and "*" matches any name.
			Assert.True(FileUtils.ParseFileTypes(".jpg, .PNG").IsFileMatches("foto.png"));
			Assert.False(FileUtils.ParseFileTypes(".jpg, .PNG").IsFileMatches("foto.gif"));
			Assert.True(FileUtils.ParseFileTypes("*").IsFileMatches("cokoli"));
		}

		[Fact]
		public void FileUtils_SafeNames_AndNumberedUniqueNames()
		{
			// Diacritics are stripped, while spaces and '/' become '_'. Characters with no ASCII
			// form collapse to a single "_".
			Assert.Equal("Zlutoucky_kun_cek", FileUtils.NazevAscii("Žluťoučký kůň/ček"));
			// With " " as replacement, the double space collapses to one.
			Assert.Equal("Zlutoucky kun", FileUtils.NazevAscii("Žluťoučký  kůň", " ", false));
			Assert.Equal("_", FileUtils.NazevAscii("***"));
			Assert.Equal("", FileUtils.NazevAscii("", null, true));
			// The extension keeps its case.
			Assert.Equal("Prehled_2020.XLSX", FileUtils.SouborNazevAscii("Přehled 2020.XLSX"));
			// The Joliet variants replace '/' and ':' with spaces but keep diacritics.
			Assert.Equal("a b c", FileUtils.NazevJoliet("a/b:c"));
			Assert.Equal("Žluť čaj.txt", FileUtils.SouborNazevJoliet("Žluť:čaj.txt"));

			// The predicate reports taken names: "zprava" and zprava_001 are taken, so the result
			// is zprava_002.
			Assert.Equal("zprava_002", FileUtils.UniqueName("zprava", 0, 3, n => n == "zprava" || n == "zprava_001"));
			// A name already ending in a number continues from it, so 005 is followed by 006
			// instead of getting a new suffix.
			Assert.Equal("zprava_006", FileUtils.UniqueName("zprava_005", 0, 3, n => n == "zprava_005"));
			// A maximum length of 6 truncates the base so that base, '_' and 2 digits fit: "dlo" +
			// "_01".
			Assert.Equal("dlo_01", FileUtils.UniqueName("dlouhe", 6, 2, n => n == "dlouhe"));
			// When every candidate is reported as taken, a DirectoryOrFileNameException is thrown.
			Assert.Throws<DirectoryOrFileNameException>(() => FileUtils.UniqueName("abc", 0, 1, n => true));
		}

		[Fact]
		public void PathUtils_CombineWithEitherSeparator_AndParts()
		{
			Assert.Equal("a/b/c", PathUtils.CombineS("a/", "/b", "c"));
			Assert.Equal(@"C:\x\y", PathUtils.CombineBS(@"C:\x", "y"));
			// A null part is skipped, and combining only nulls, or nothing, gives null.
			Assert.Equal("b", PathUtils.Combine(PathSeparator.Slash, null, "b"));
			Assert.Null(PathUtils.Combine(PathSeparator.Slash, null, null));
			Assert.Null(PathUtils.CombineS());
			Assert.Equal("/var/www", PathUtils.GetPath("/var/www/a.txt"));
			// The root "/" is kept as the path of a top-level file.
			Assert.Equal("/", PathUtils.GetPath("/a.txt"));
			// GetDirectoryName returns backslash separators even for slash input.
			Assert.Equal(@"\var\www", PathUtils.GetDirectoryName("/var/www/a.txt"));
			Assert.Equal("a", PathUtils.GetFileNameWithoutExtension("/x/a.txt"));
		}

		[Fact]
		public void G5_HtmlUtils_FormatTextWithCzechTypography()
		{
			var props = new HtmlFormatProperties { Predlozky = true, Cisla = true };
			// Expected translations: \r\n becomes <br />, one-letter words and number groups get
			// &nbsp;, angle brackets are escaped, *x* becomes bold, and the tab becomes two
			// &nbsp;.
			Assert.Equal("Jdu k&nbsp;domu<br />za 10&nbsp;000&nbsp;Kč &lt;ihned&gt; <b>rychle</b>&nbsp;&nbsp;!",
				"Jdu k domu\r\nza 10 000 Kč <ihned> *rychle*\t!".FormatText(props));
			// Without properties, none of these typography rules are applied.
			Assert.Equal("V lese a 5 km", "V lese a 5 km".FormatText());
			// Only one-letter words are joined to the next word, so "dva domy" is unchanged. A tag
			// after "i" is still preceded by &nbsp;.
			Assert.Equal("V&nbsp;lese a&nbsp;doma", HtmlUtils.HtmlPredlozky("V lese a doma"));
			Assert.Equal("dva domy", HtmlUtils.HtmlPredlozky("dva domy"));
			Assert.Equal("S&nbsp;tebou i&nbsp;s&nbsp;ní i&nbsp;<a href=\"x\">", HtmlUtils.HtmlPredlozky("S tebou i s ní i <a href=\"x\">"));
		}

		[Fact]
		public void HtmlUtils_EncodeDecode_UnsafeTags_Case()
		{
			// A backslash before an entity keeps the entity as is and drops the backslash. Every
			// other '<', '>' and '&' is escaped.
			Assert.Equal("a &lt; b &amp;&amp; &lt;c&gt; &lt;", "a < b && <c> \\&lt;".ToHtml());
			Assert.Equal("a&quot;&lt;b&gt;", "a\"<b>".ToHtmlAttribute());
			Assert.Equal("<b> &", HtmlUtils.FromHtml("&lt;b&gt; &amp;"));
			string bezpecne;
			// Returns true when something was removed. Here that is the onclick attribute plus the
			// script, iframe and CDATA parts, with only "<p >a</p>" left.
			Assert.True(HtmlUtils.RemoveUnsafeHtml("<p onclick=\"x()\">a</p><script>bad()</script><iframe src=x></iframe><![CDATA[z]]>", out bezpecne));
			Assert.Equal("<p >a</p>", bezpecne);
			Assert.Equal(" a b c", HtmlUtils.RemoveAllTags("<p>a</p><b>b</b>&nbsp; c"));
			// The address is wrapped in a mailto link that shows the address itself.
			Assert.Equal("psát na <a href=\"mailto:info@firma.cz\">info@firma.cz</a>", HtmlUtils.ActiveEmail("psát na info@firma.cz"));
			// Case changes apply to text only. Tags and entities keep their case.
			Assert.Equal("A <b>TUČNĚ</b> &amp;", HtmlUtils.UpperCase("a <b>tučně</b> &amp;"));
			Assert.Equal("x <B>y</B>", HtmlUtils.LowerCase("X <B>Y</B>"));
			// The 30-char word is dropped and the preceding text kept.
			Assert.Equal("krátké ", HtmlUtils.IgnoreLongWords("krátké " + new string('x', 30)));
		}

		/// <summary>
		/// Simple target type for the reflection path tests.
		/// </summary>
		public class Inner { public string Name { get; set; } }
		/// <summary>
		/// Gives Intro a list, a dictionary field, a nested object, and a private property and
		/// private method to reach.
		/// </summary>
		class Box
		{
			public List<Inner> Items { get; } = new List<Inner> { new Inner { Name = "a" }, new Inner { Name = "b" } };
			public Dictionary<string, int> Map = new Dictionary<string, int> { { "x", 5 } };
			public Inner First { get; set; } = new Inner();
			int secret { get; } = 7;
			string Hello(string a, string b) { return a + "|" + (b ?? "null"); }
		}

		[Fact]
		public void G6_Intro_PropertyPathsFieldsIndexersAndMethods()
		{
			var box = new Box();
			// Paths chain members and indexers. A list takes a number and a dictionary an unquoted
			// key. Property returns text and PropertyObject the raw value, and private members are
			// reachable.
			Assert.Equal("b", Intro.PropertyObject("Items[1].Name", box));
			Assert.Equal("5", Intro.Property("Map[x]", box));
			Assert.Equal(7, Intro.PropertyObject("secret", box));
			// PropertySet walks the path and assigns on the last member.
			Intro.PropertySet("First.Name", box, "z");
			Assert.Equal("z", box.First.Name);
			// The missing second argument is passed as null, so b prints "null".
			Assert.Equal("a|null", Intro.MethodText("Hello", box, "a"));
			// ReturnNull covers an out-of-range index, and Null a missing member. Without a mode,
			// missing keys and members throw IntroException.
			Assert.Null(Intro.PropertyObject("Items[9]", box, NotFoundMode.ReturnNull));
			Assert.Null(Intro.PropertyObject("First.Nope", box, NotFoundMode.Null));
			Assert.Throws<IntroException>(() => Intro.PropertyObject("Map[y]", box));
			Assert.Throws<IntroException>(() => Intro.PropertyObject("Nope", box));
			Assert.Throws<IntroException>(() => Intro.PropertySet("First.Nope", box, 1));
			Assert.Throws<IntroException>(() => Intro.MethodObject("Nope", box));
		}

		public class XPerson { public string Name { get; set; } public DateTime Born { get; set; } }

		[Fact]
		public void G7_Serialization_SWriterSReaderBinaryAndXml()
		{
			// Values must be read back in the same order and with the same types they were
			// written.
			Serialization.SWriter w = Serialization.GetWriter();
			w.Add(42);
			w.Add(1L << 40);
			w.Add(-12.345m);
			w.Add(new DateTime(2020, 1, 2, 3, 4, 5));
			w.Add((string)null);
			w.Add("");
			w.Add("Žluťoučký kůň");
			Serialization.SReader r = Serialization.GetReader(w.GetContent());
			Assert.Equal(42, r.GetInt());
			Assert.Equal(1L << 40, r.GetLong());
			Assert.Equal(-12.345m, r.GetDecimal());
			Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), r.GetDateTime());
			// null and "" are told apart after the round trip.
			Assert.Null(r.GetString());
			Assert.Equal("", r.GetString());
			Assert.Equal("Žluťoučký kůň", r.GetString());
			Assert.True(r.IsEnd());
			// Content that cannot be decoded throws SerializationException.
			Assert.Throws<SerializationException>(() => Serialization.GetReader("není base64"));

			// An Order survives Serialize and Deserialize and prints in normalised form.
			var order = (Order)Serialization.Deserialize(Serialization.Serialize(Order.Get("a desc, b")));
			Assert.Equal("a Desc, b Asc", order.ToString());
			// A Version failing to serialize surfaces as SerializationException.
			Assert.Throws<SerializationException>(() => Serialization.Deserialize(Serialization.Serialize(new Version(1, 2))));

			// The Hashtable round-trips through XML with its int and string values intact.
			var h = (Hashtable)Serialization.XmlDeserialize(Serialization.XmlSerialize(new Hashtable { { "a", 1 }, { "b", "x" } }), typeof(Hashtable));
			Assert.Equal(2, h.Count);
			Assert.Equal(1, h["a"]);
			Assert.Equal("x", h["b"]);
			var p = new XPerson { Name = "Jan\u001FNovák", Born = new DateTime(1990, 5, 6) };
			Serialization.XmlSanitize(p);
			Assert.Equal("Jan Novák", p.Name);
			XPerson p2 = Serialization.XmlDeserialize<XPerson>(Serialization.XmlSerialize(p));
			Assert.Equal(p.Name, p2.Name);
			Assert.Equal(p.Born, p2.Born);
		}

		[Fact]
		public void G8_Crypto_HashesEncryptionAndIntCodes()
		{
			// Hash8 is pinned to a fixed 32-hex-digit digest of "abc". Hash16 has the same length
			// but differs from it.
			Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Crypto.Hash8("abc"));
			Assert.Equal(32, Crypto.Hash16("abc").Length);
			Assert.NotEqual(Crypto.Hash8("abc"), Crypto.Hash16("abc"));
			// 16 digest bytes in Base64 without "==" padding take 22 chars.
			Assert.Equal(22, Crypto.Hash8Base64("abc").Length);
			string f = Path.GetTempFileName();
			File.WriteAllText(f, "abc");
			// Hashing the file gives the same digest as hashing its text, so the file's bytes and
			// the string's hashed bytes match for ASCII.
			Assert.Equal(Crypto.Hash8("abc"), Crypto.HashForFile(f));
			File.Delete(f);

			string key = "0123456789abcdef";
			// Repeated to exceed 3000 UTF-16 bytes, so encryption handles more than a few blocks.
			string text = "Příliš žluťoučký kůň úpěl ďábelské ódy. ".Repeat(40);
			Assert.True(Encoding.Unicode.GetByteCount(text) > 3000);
			string enc = Crypto.EncryptString(text, key);
			// Different keys give different ciphertext. A short plaintext also round-trips, and a
			// key that is too short throws ArgumentException.
			Assert.NotEqual(Crypto.EncryptString(text, "fedcba9876543210"), enc);
			Assert.Equal(text, Crypto.DecryptString(enc, key));
			Assert.Equal("krátký", Crypto.DecryptString(Crypto.EncryptString("krátký", key), key));
			Assert.Throws<ArgumentException>(() => Crypto.EncryptString(text, "short"));

			string mask16 = "0123456789ABCDEF", mask64 = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_";
			// Covers zero, small, mid and maximum ints. CodeInt9 always gives 9 chars from the
			// 16-char mask, and both encoders invert exactly.
			foreach (int i in new[] { 0, 7, 123456, int.MaxValue })
			{
				Assert.Equal(9, Crypto.CodeInt9(i, mask16).Length);
				Assert.Equal(i, Crypto.DecodeInt9(Crypto.CodeInt9(i, mask16), mask16));
				Assert.Equal(i, Crypto.DecodeInt6(Crypto.CodeInt6(i, mask64), mask64));
			}
			// A code of the wrong length, or a mask of the wrong size for CodeInt6, is rejected.
			Assert.Throws<ArgumentException>(() => Crypto.DecodeInt9("12345", mask16));
			Assert.Throws<ArgumentException>(() => Crypto.CodeInt6(1, mask16));
			// Drawing 8 chars from 8 distinct ones yields a permutation of the mask.
			string rnd = Crypto.RndStringExclusive("ABCDEFGH", 8);
			Assert.True(Strings.IsExclusiveString(rnd) && rnd.All(ch => "ABCDEFGH".IndexOf(ch) >= 0) && rnd.Length == 8);
			// "AAB" has 2 distinct chars, enough for length 2, yet it is rejected, so a mask with
			// repeated chars fails on its own.
			Assert.Throws<ArgumentException>(() => Crypto.RndStringExclusive("AAB", 2));
			Assert.Equal(10, Crypto.RndString("xy", 10).Count(ch => ch == 'x' || ch == 'y'));
		}

		/// <summary>
		/// Nested value reached through the "Info.Rank" path in the sort tests.
		/// </summary>
		public class Info { public int Rank; }
		/// <summary>
		/// Item type sorted by Nazev and by Info.Rank.
		/// </summary>
		public class Zbozi { public string Nazev { get; set; } public Info Info { get; set; } }
		/// <summary>
		/// Sortable collection filled from "name:rank" strings into the inherited _al list.
		/// </summary>
		class Sklad : IAColSortable<Zbozi>
		{
			/// <summary>
			/// Each string is split on ':'. A missing ':' or a non-integer rank throws while
			/// building.
			/// </summary>
			public Sklad(params string[] polozky)
			{
				foreach (string p in polozky)
					_al.Add(new Zbozi { Nazev = p.Split(':')[0], Info = new Info { Rank = int.Parse(p.Split(':')[1]) } });
			}
		}

		[Fact]
		public void G9_SortableCollection_SortedByOrderString()
		{
			var s = new Sklad("c:1", "b:1", "a:2");
			// Rank 2 comes first, and the rank-1 tie between b and c is decided by Nazev.
			s.Sort(Order.Get("Info.Rank desc, Nazev"));
			Assert.Equal(new[] { "a", "b", "c" }, s.Select(z => z.Nazev));

			var errs = new List<SortException>();
			// With a callback, errors are passed to it instead of being thrown. An unknown
			// property gives SortExecuteException wrapping IntroException, and bad syntax gives
			// OrderException.
			s.Sort("Cena", e => errs.Add(e));
			s.Sort("a b c", e => errs.Add(e));
			Assert.IsType<SortExecuteException>(errs[0]);
			Assert.IsType<IntroException>(errs[0].InnerException);
			Assert.IsType<OrderException>(errs[1]);
			// Neither failed sort changed the order of the items.
			Assert.Equal(new[] { "a", "b", "c" }, s.Select(z => z.Nazev));
		}

		[Fact]
		public void Order_ParseToStringRoundTrip_BadStringThrows()
		{
			// Spaces are trimmed, direction words ignore case, and a missing direction means
			// ascending.
			Order o = Order.Get(" a asc,b DESC ,c ");
			Assert.Equal(new[] { "a", "b", "c" }, o.Select(f => f.fieldName));
			Assert.True(o[0].direction == OrderDirection.Ascending && o[1].direction == OrderDirection.Desc);
			Assert.Equal("a Asc, b Desc, c Asc", o.ToString());
			// ToString output parses back to the same order.
			Assert.Equal(o.ToString(), Order.Get(o.ToString()).ToString());
			string s = Order.GetSimple("x", OrderDirection.Descending);
			Assert.Equal("x Desc", s);
			Order copy = new Order(o);
			// Appending a single-field order keeps the existing fields in front. The cast to
			// string gives the same text as ToString.
			copy.AddRange(Order.GetSimple("d"));
			Assert.Equal("a Asc, b Desc, c Asc, d Asc", (string)copy);
			// Blank or null text gives an empty order, not an error.
			Assert.True(Order.Get("  ").IsEmpty);
			Assert.True(Order.Get(null).IsEmpty);
			// Three words in one item, an empty item between commas and a doubled direction all
			// throw, including through the implicit conversion from string.
			Assert.Throws<OrderException>(() => Order.Get("a b c"));
			Assert.Throws<OrderException>(() => Order.Get("a,,b"));
			Assert.Throws<OrderException>(() => { Order x = "a desc desc"; });
		}

		[Fact]
		public void Permutation_SortByIntroValues_StableOnTies_VerifiesPermutations()
		{
			Zbozi[] arr = new Sklad("b:1", "a:2", "c:1").ToArray();
			// Indices of arr in sorted order: a (index 1, rank 2) first, then b (0) and c (2) keep
			// their original order as a stable tie.
			Permutation p = Permutation.GetSortOrder(arr, Order.Get("Info.Rank desc"));
			Assert.Equal(new[] { 1, 0, 2 }, p.InnerArray);
			Assert.Equal(new[] { "a", "b", "c" }, p.Permute(arr).Select(z => z.Nazev));
			var list = arr.ToList();
			// Both sort overloads reorder the list in place.
			Permutation.Sort(list, Order.Get("Nazev desc"));
			Assert.Equal(new[] { "c", "b", "a" }, list.Select(z => z.Nazev));
			var al = new ArrayList(arr);
			Permutation.Sort(al, Order.Get("Nazev"));
			Assert.Equal("a", ((Zbozi)al[0]).Nazev);
			// The exception carries the order that failed.
			var ex = Assert.Throws<SortExecuteException>(() => Permutation.Sort(list, Order.Get("Cena")));
			Assert.Equal("Cena Asc", ex.order.ToString());
			// A permutation must contain each index from 0 to n-1 exactly once. The constructor
			// and Permute both reject arrays that do not.
			Assert.True(Permutation.VerifyPermutation(new[] { 2, 0, 1 }));
			Assert.False(Permutation.VerifyPermutation(new[] { 0, 2, 2 }));
			Assert.Throws<ArgumentException>(() => new Permutation(new[] { 1, 1 }));
			Assert.Throws<ArgumentException>(() => Permutation.Permute(new ArrayList { 1, 2 }, new[] { 0, 0 }));
		}

		[Fact]
		public void G10_ErrCol_TypedMessagesAndExceptions()
		{
			var errs = new ErrCol();
			Assert.True(errs.isNoErrs);
			// A plain message has Undefined type with an empty type name.
			ErrMsg m = errs.Add("Chybí jméno");
			Assert.Equal(ErrType.Undefined, m.errType);
			Assert.Equal("", m.errTypeName);
			errs.Add(ErrType.Wrn, "Pole {0} je dlouhé", "popis");
			errs.Add(new ErrMsg(ErrType.Chyba, "Neplatné datum", "viz wiki"));
			// Arguments after the text are formatted into it, and another ErrCol or a string array
			// is appended message by message.
			errs.Add("Řádek {0}", 3);
			var other = new ErrCol();
			other.Add(new[] { "x", "y" });
			errs.Add(other);
			Assert.True(errs.isErrs);
			Assert.Equal(new[] { "Chybí jméno", "Pole popis je dlouhé", "Neplatné datum", "Řádek 3", "x", "y" }, errs.errMsgs);
			// Chyba prints as "Err".
			Assert.Equal(new[] { "", "Wrn", "Err", "", "", "" }, errs.Select(e => e.errTypeName));
			Assert.Equal("viz wiki", errs[2].details);
			Assert.True(errs.IsErrsOfType(ErrType.Error));
			Assert.False(errs.IsErrsOfType(ErrType.Inf));
			Assert.Equal("Inf", new ErrMsg(ErrType.Inf).errTypeName);
			// ErrType.System has no printable name and throws when asked for one.
			Assert.Throws<WrongImplementationException>(() => new ErrMsg(ErrType.System, "x").errTypeName);

			// Both exception types format their message from the text and arguments.
			Assert.Equal("Ex 5", new WrongImplementationException("Ex {0}", 5).Message);
			Assert.Equal("Id 3", new NotFoundException("Id {0}", 3).Message);
		}

		/// <summary>
		/// Concrete lookup list, giving the generic base its own type and CiselnikItem as item
		/// type.
		/// </summary>
		class Barvy : CiselnikBase<Barvy, CiselnikItem> { }

		[Fact]
		public void G11_Ciselnik_LookupByIdAndValidItems()
		{
			var b = new Barvy();
			// Add returns the new item's index. A third argument of false marks the item not
			// valid.
			Assert.Equal(0, b.Add(new CiselnikItem(1, "červená")));
			b.Add(new CiselnikItem(5, "modrá", false));
			b.Add(new CiselnikItem(7, "zelená"));
			Assert.Equal("modrá", b.GetById(5, NotFoundMode.ThrowException).nazev);
			// The indexer takes a position, while GetById and IndexOf take the item's id. IndexOf
			// gives -1 for an unknown id.
			Assert.Equal("zelená", b[2].nazev);
			Assert.Equal(2, b.IndexOf(7));
			Assert.Equal(-1, b.IndexOf(9));
			Assert.Null(b.GetById(9, NotFoundMode.ReturnNull));
			Assert.Throws<NotFoundException>(() => b.GetById(9, NotFoundMode.ThrowsExcpetion));
			// Adding an id that is already present throws ArgumentException.
			Assert.Throws<ArgumentException>(() => b.Add(new CiselnikItem(1, "jiná")));
			// Invalid items are left out unless their id is passed in, so 5 appears only in the
			// second call.
			Assert.Equal(new[] { 1, 7 }, b.GetAllValid(0).ids);
			Assert.Equal(new[] { 1, 5, 7 }, b.GetAllValid(5).ids);
			Assert.Equal(new[] { 1, 5, 7 }, b.GetAllValid(new[] { 5 }).GetIDs());
			Assert.False(b.GetById(5, NotFoundMode.ReturnNull).isValid);
		}

		[Fact]
		public void G12_LogFile_FromXmlWritesRotatedWin1250File()
		{
			string dir = Web.TempDir();
			// The rotation attribute is parsed case-insensitively into LogRotation.
			var log = new LogFile(Xml("<log path=\"" + dir + "/app.log\" rotation=\"monthly\"/>"));
			Assert.Equal(LogRotation.Monthly, log.rotation);
			log.WriteLine("Chyba {0}", "č. 5");
			log.WriteLine("další");
			// Monthly rotation inserts "_yyyyMM" before the extension.
			string name = Path.Combine(dir, "app_" + DateTime.Now.ToString("yyyyMM") + ".log");
			Assert.Equal(name, log.datedName);
			// Each WriteLine formats its arguments and ends with a newline, in Windows-1250.
			Assert.Equal("Chyba č. 5" + Environment.NewLine + "další" + Environment.NewLine, File.ReadAllText(name, Win1250));
			// An unknown rotation falls back to NoRotation.
			Assert.Equal(LogRotation.NoRotation, new LogFile(Xml("<log path=\"a.log\" rotation=\"obcas\"/>")).rotation);
			// A log built from a null node is undefined, and writing to it throws
			// InvalidOperationException.
			var none = new LogFile((XmlNode)null);
			Assert.False(none.isDefined);
			Assert.Throws<InvalidOperationException>(() => none.WriteLine("x"));
			Directory.Delete(dir, true);
		}

		[Theory]
		[InlineData(LogRotation.NoRotation, "/logs/app.log", "/logs/app.log")]
		[InlineData(LogRotation.Daily, "/logs/app.log", "/logs/app_{0:yyyyMMdd}.log")]
		[InlineData(LogRotation.Monthly, "app.log", "app_{0:yyyyMM}.log")]
		[InlineData(LogRotation.Yearly, "/logs/app", "/logs/app_{0:yyyy}")]
		public void LogUtils_DatedNamePerRotation(LogRotation rotation, string path, string expected)
		{
			// Each rotation inserts its date format before the extension, or at the end when the
			// name has none.
			Assert.Equal(string.Format(expected, DateTime.Now), new LogFile(path, rotation).datedName);
		}

		[Fact]
		public void LogUtils_WeeklyNameIsMonthOfWeekStartAndWeekLetter()
		{
			// The name uses the month of the week's Monday and a letter for ws.Day / 7. A Monday
			// on the 15th gives 15 / 7 = 2, letter 'C'.
			DateTime ws = DateTime.Now.Date.MoveToStartOfWeek();
			var m = System.Text.RegularExpressions.Regex.Match(LogUtils.LogName("/logs/app.log", LogRotation.Weekly), @"^/logs/app_(\d{6})([A-E])\.log$");
			Assert.True(m.Success);
			Assert.Equal(ws.ToString("yyyyMM"), m.Groups[1].Value);
			Assert.Equal("ABCDE"[ws.Day / 7].ToString(), m.Groups[2].Value);
		}

		[Fact]
		public void XmlUtils_Valide_ReportsSchemaErrors_AndMissingFiles()
		{
			string dir = Web.TempDir();
			string xsd = Path.Combine(dir, "cfg.xsd"), ok = Path.Combine(dir, "ok.xml"), bad = Path.Combine(dir, "bad.xml");
			File.WriteAllText(xsd, "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"><xs:element name=\"cfg\"><xs:complexType>"
				+ "<xs:attribute name=\"n\" type=\"xs:int\" use=\"required\"/></xs:complexType></xs:element></xs:schema>");
			File.WriteAllText(ok, "<cfg n=\"1\"/>");
			File.WriteAllText(bad, "<cfg n=\"jedna\"/>");
			// Valide returns the loaded document when it matches the schema.
			Assert.Equal("1", XmlUtils.Valide(ok, xsd).DocumentElement.Attribute("n"));
			// A wrong attribute type gives exactly one error, and the message names the file.
			var e = Assert.Throws<XmlNotValidException>(() => XmlUtils.Valide(bad, xsd));
			Assert.Single(e.errors);
			Assert.Contains(bad, e.Message);
			// The unclosed element is not well-formed, which is also reported as
			// XmlNotValidException with errors.
			File.WriteAllText(bad, "<cfg n=\"1\">");
			Assert.NotEmpty(Assert.Throws<XmlNotValidException>(() => XmlUtils.Valide(bad, xsd)).errors);
			// A missing file throws FileNotFoundException from both Valide and LoadXml.
			Assert.Throws<FileNotFoundException>(() => XmlUtils.Valide(Path.Combine(dir, "none.xml"), xsd));
			Assert.Throws<FileNotFoundException>(() => XmlUtils.LoadXml(Path.Combine(dir, "none.xml")));
			Assert.Equal("cfg", XmlUtils.LoadXml(ok).DocumentElement.Name);
			Directory.Delete(dir, true);
		}

		[Fact]
		public void XmlUtils_CzDateRoundTrip_AttributesAndEntities()
		{
			var d = new DateTime(2016, 12, 31, 23, 59, 59);
			Assert.Equal("31.12.2016 23:59:59", XmlUtils.FormatCzDateTime(d));
			// The formatted date parses back unchanged. Short Czech and ISO forms are accepted
			// too. Garbage gives MinValue, and empty text gives the passed default.
			Assert.Equal(d, XmlUtils.ParseDate(XmlUtils.FormatCzDateTime(d)));
			Assert.Equal(new DateTime(2016, 1, 2, 3, 4, 0), XmlUtils.ParseDate("2.1.2016 3:04"));
			Assert.Equal(d, XmlUtils.ParseDate("2016-12-31T23:59:59"));
			Assert.Equal(DateTime.MinValue, XmlUtils.ParseDate("brzy"));
			Assert.Equal(d.Date, XmlUtils.ParseDate("", d.Date));

			XmlElement el = Xml("<a x=\"1\"/>");
			// A missing attribute reads as "" through Attribute, but as null through
			// AttributeNull.
			Assert.Equal("", el.Attribute("y"));
			Assert.Null(XmlUtils.AttributeNull(el, "y"));
			// Dates use the Czech format, bools are lowercase, and decimals use '.'.
			XmlUtils.SetAttributeX(el, "d", d);
			XmlUtils.SetAttributeX(el, "b", true);
			XmlUtils.SetAttributeX(el, "n", 1.5m);
			// Setting "" through SetNotEmptyAttribute removes the existing attribute x.
			XmlUtils.SetNotEmptyAttribute(el, "x", "");
			Assert.Equal("<a d=\"31.12.2016 23:59:59\" b=\"true\" n=\"1.5\" />", el.OuterXml);
			// All five XML special chars are escaped, the apostrophe as &apos;.
			Assert.Equal("&lt;a&amp;&apos;&quot;&gt;", XmlUtils.CodeEntities("<a&'\">"));
		}

		[Fact]
		public void G13_Database_WhereGroupsAndQueryText()
		{
			// The top-level group joins its conditions with AND.
			var w = new Bet.Database.Where(Bet.Database.GroupType.And);
			w.Add("a = @a");
			// Conditions up to EndGroup join with OR inside parentheses. The empty group that
			// follows leaves no trace in the output.
			w.StartGroup(Bet.Database.GroupType.Or);
			w.Add("b = 1");
			w.Add("c = {0}", 2);
			w.EndGroup();
			w.StartGroup(Bet.Database.GroupType.Or);
			w.EndGroup();
			// A NotAnd group left open is still closed by WhereGet. The indexer replaces @a with
			// the quoted value, doubling the apostrophe.
			w.StartGroup(Bet.Database.GroupType.NotAnd);
			w.Add("d = 3");
			w["a"] = "x'y";
			Assert.False(w.IsEmpty());
			Assert.Equal("WHERE (a = N'x''y' AND (b = 1 OR c = 2) AND NOT (d = 3)) ", w.WhereGet());
			// Once WhereGet has run, further Add and Get calls throw InvalidOperationException.
			Assert.Throws<InvalidOperationException>(() => w.Add("e = 1"));
			Assert.Throws<InvalidOperationException>(() => w.Get());

			var notOr = new Bet.Database.Where(Bet.Database.GroupType.NotOr);
			notOr.Add("e = 1");
			// A NotOr group with one condition becomes NOT (...).
			Assert.Equal("NOT (e = 1)", notOr.Get());
			// An empty Where prints nothing at all, not a bare "WHERE".
			Assert.Equal("", new Bet.Database.Where(Bet.Database.GroupType.And).WhereGet());
			Assert.Throws<InvalidOperationException>(() => new Bet.Database.Where(Bet.Database.GroupType.And).EndGroup());

			// The implicit conversion from string creates the query, and += appends text.
			Bet.Database.DbQuery q = "SELECT * FROM t WHERE id = @id AND x = @idx AND d >= @od AND n IN @ids";
			q += " AND f = @f AND z = @Z AND k = @k AND m = @m";
			// Names work with or without '@' and match case-insensitively (@Z is set as "z"). @id
			// is replaced without touching the longer @idx.
			q["id"] = 5;
			q["@idx"] = 7L;
			q["od"] = new DateTime(2020, 1, 2);
			q["ids"] = new[] { 1, 2 };
			q["f"] = (bool?)null;
			q["z"] = "a'b";
			// Db.Nullable(0) renders as null, and the XML array is embedded as a quoted string
			// with escaped content.
			q["k"] = Bet.Database.Db.Nullable(0);
			q["m"] = Bet.Database.Db.QXmlArray(new[] { "<1>" });
			Assert.Equal("SELECT * FROM t WHERE id = 5 AND x = 7 AND d >= '20200102' AND n IN (1, 2) AND f = null AND z = N'a''b' AND k = null"
				+ " AND m = N'<ROOT><ID id=\"&lt;1&gt;\" /></ROOT>'", q.FullSQLquery);
			// SQLquery keeps the placeholders, while FullSQLquery substitutes the values.
			Assert.StartsWith("SELECT * FROM t WHERE id = @id", q.SQLquery);
			Bet.Database.DbQuery u = "UPDATE u SET email = @email, jmeno = @jmeno";
			u["email"] = "pavel@jmeno.cz";
			u["jmeno"] = "Pavel";
			Assert.Equal("UPDATE u SET email = N'pavel@jmeno.cz', jmeno = N'Pavel'", u.FullSQLquery);
			// A value of an unsupported type makes rendering throw. Assert.Throws demands the
			// exact type System.Exception.
			q["id"].Value = new object();
			Assert.Throws<Exception>(() => q.FullSQLquery);
		}

		[Fact]
		public void Db_Quoting_StringsDatesWithClampArraysAndLike()
		{
			Assert.Equal("N'O''Neil'", Bet.Database.Db.Qstring("O'Neil"));
			Assert.Equal("Null", Bet.Database.Db.Qstring(null));
			// Midnight drops the time. Milliseconds appear only when they are non-zero.
			Assert.Equal("'20200102'", Bet.Database.Db.QDate(new DateTime(2020, 1, 2)));
			Assert.Equal("'20200102 03:04:05'", Bet.Database.Db.QDate(new DateTime(2020, 1, 2, 3, 4, 5)));
			Assert.Equal("'20200102 03:04:05.006'", Bet.Database.Db.QDate(new DateTime(2020, 1, 2, 3, 4, 5, 6)));
			// Out-of-range dates are clamped: MaxValue to the last second of 9999, and the year
			// 1000 to 1753-01-01, the lower bound of SQL Server datetime.
			Assert.Equal("'99991231 23:59:59'", Bet.Database.Db.QDate(DateTime.MaxValue));
			Assert.Equal("'17530101'", Bet.Database.Db.QDate(new DateTime(1000, 1, 1)));
			// MinValue renders as Null or as the clamped minimum depending on the flag. A date
			// passed as second argument is rendered as Null when equal.
			Assert.Equal("Null", Bet.Database.Db.QDate(DateTime.MinValue, Bet.Database.Db.WithNull));
			Assert.Equal("'17530101'", Bet.Database.Db.QDate(DateTime.MinValue, Bet.Database.Db.WithoutNull));
			Assert.Equal("Null", Bet.Database.Db.QDate(new DateTime(1900, 1, 1), new DateTime(1900, 1, 1)));
			Assert.Equal("99991231 23:59:59", Bet.Database.Db.QXmlDate(DateTime.MaxValue));
			Assert.Equal("(N'a', N'b''')", Bet.Database.Db.QArray(new[] { "a", "b'" }));
			Assert.Equal("(1, 2)", Bet.Database.Db.QArray(new long[] { 1, 2 }));
			// A null or empty array gives "(Null)", so an IN clause stays valid.
			Assert.Equal("(Null)", Bet.Database.Db.QArray((int[])null));
			Assert.Equal("(Null)", Bet.Database.Db.QArray(new string[0]));
			// '%', '_', '[' and ']' are wrapped in brackets, and '$' is left alone.
			Assert.Equal("50[%][_][[]x[]]$", Bet.Database.Db.QLikeEscape("50%_[x]$"));
			Assert.Equal("-1.5", Bet.Database.Db.QDec(-1.5m));
			Assert.Equal("1", Bet.Database.Db.QBool(true));
			Assert.Equal("0xab01", Bet.Database.Db.QImage(new byte[] { 0xAB, 1 }));
			// The auto attribute holds each id's 0-based position in the given array.
			Assert.Equal("<ROOT><ID id=\"3\" auto=\"0\" /><ID id=\"1\" auto=\"1\" /></ROOT>", Bet.Database.Db.QXmlArrayWithOrder(new[] { 3, 1 }).value);
			Assert.True(Bet.Database.Db.QXmlArray((long[])null).isNull);
		}

		[Fact]
		public void DbSp_ExecTextWithNamedParameters()
		{
			// Created from the procedure name by implicit conversion, with parameters set through
			// the indexer.
			Bet.Database.DbSp sp = "dbo.Uloz";
			sp["id"] = 5;
			sp["ids"] = new[] { 1, 2 };
			sp["jmeno"] = (string)null;
			var row = new Bet.Xml.XDataRow("Obdobi");
			row["od"] = new DateTime(2020, 1, 2);
			row["pozn"] = "a'<b>";
			sp["row"] = row;
			// The table holds the same row, serialized inside the T element.
			sp["tab"] = new Bet.Xml.XDataTable("T") { row };
			// The procedure name is followed by \r\n, then "@name = value" pairs joined by ", "
			// and a newline. Arrays become quoted strings, and rows are XML with ISO dates and
			// &apos; for the apostrophe.
			Assert.Equal("EXEC dbo.Uloz\r\n" + string.Join(", " + Environment.NewLine,
				"@id = 5", "@ids = N'(1, 2)'", "@jmeno = null",
				"@row = N'<Obdobi od=\"2020-01-02T00:00:00.000\" pozn=\"a&apos;&lt;b&gt;\" />'",
				"@tab = N'<T><Obdobi od=\"2020-01-02T00:00:00.000\" pozn=\"a&apos;&lt;b&gt;\" /></T>'"), sp.SqlQuery());
		}

		[Fact]
		public void G14_SimpleTestReportAndSpeedTest()
		{
			// Each Add pair compares expected with actual. The array and the list are compared by
			// content.
			var t = new SimpleTest("sada", true);
			t.Add(2, 1 + 1);
			t.Add(new[] { 1, 2 }, new List<int> { 1, 2 }, "pole");
			t.AddNonEqual("a", "b");
			// Passes when the given time is within 5000 ms of now.
			t.AddNow(DateTime.Now, 5000);
			// The expected exception must be caught between AddException and AddExceptionFinnaly
			// for the check to pass.
			t.AddException(typeof(OrderException));
			try { Order.Get("a b c"); }
			catch (Exception e) { t.AddExceptionCatch(e); }
			finally { t.AddExceptionFinnaly(); }
			TestResult ok = t.GetResult();
			Assert.True(ok.ok);
			// The report is HTML with a colored status and one line per check.
			Assert.Contains("<b><span style=\"color: #0f0\">ok</span> sada</b>", ok.html);
			Assert.Contains("&nbsp;2 : 2<br />", ok.html);

			// The failing run shows both values, and an expected exception that never came is
			// reported as null.
			var bad = new SimpleTest("chyby");
			bad.Add("x", "y");
			bad.AddException(typeof(ArgumentNullException));
			bad.AddExceptionFinnaly();
			TestResult r = bad.GetResult();
			Assert.False(r.ok);
			Assert.Contains("<td>\"x\"</td><td>\"y\"</td>", r.html);
			Assert.Contains("System.ArgumentNullException : null", r.html);

			// Speed measures the action in milliseconds. The ranges allow for timer slack, and
			// Pause2 is given a 10 ms lower tolerance.
			Assert.InRange(SpeedTest.Speed(() => SpeedTest.Pause(5), 4), 5, 1000);
			Assert.InRange(SpeedTest.Speed(() => SpeedTest.Pause2(250)), 240, 5000);
			// Order.Get is marked with HasTestAttribute directly, not through inheritance.
			Assert.True(typeof(Order).GetMethod("Get").IsDefined(typeof(HasTestAttribute), false));
		}
	}
}
