/*
 * Exercises the CommonCE helpers by round-tripping values through Converter, Crypt, clDateTimeBCD
 * and the compat Util, and by checking exact byte layouts and text forms. The UI cases drive a
 * modal input box from a Windows Forms timer, whose ticks are handled by the dialog's own message
 * loop while ShowBox blocks. No test depends on another.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using Sydevia.ParkMaster.Common.Auxilliary;
using Sydevia.ParkMaster.Common.Compat;
using Sydevia.ParkMaster.Common.Components;
using Xunit;
using CompatUtil = Sydevia.ParkMaster.Common.Compat.Util;

namespace Tests
{
    /// <summary>
    /// Библиотека CommonCE (E1-E7)
    /// </summary>
    public class CommonCETests
    {
        [Fact]
        public void E1_BcdBothWays()
        {
            // BCD stores one decimal digit per nibble, big-endian: 1234 becomes 0x12 0x34.
            byte[] data = new byte[2];
            Converter.ShortToBCD(1234, 0, data);
            Assert.Equal(new byte[] { 0x12, 0x34 }, data);
            Assert.Equal(1234, Converter.BCDToShort(0, data));
        }

        [Fact]
        public void E1_DateInEightBytesAndNoDate()
        {
            DateTime date = new DateTime(2024, 3, 15, 10, 20, 30);
            byte[] data = new byte[10];
            // Seven BCD bytes are written from offset 1, starting with seconds (0x30), then
            // minutes and hours, and ending with the two-digit year (0x24).
            Converter.DateToBytes(date, 1, data);
            Assert.Equal(new byte[] { 0x30, 0x20, 0x10, 0x05, 0x15, 0x03, 0x24 }, new ArraySegment<byte>(data, 1, 7));
            Assert.Equal(date, Converter.BytesToDate(1, data));

            // CardDateMin encodes as all-zero bytes, overwriting the earlier date, and decodes
            // back to itself; DateToString shows a placeholder text for it.
            Converter.DateToBytes(Converter.CardDateMin, 1, data);
            Assert.Equal(new byte[10], data);
            Assert.Equal(Converter.CardDateMin, Converter.BytesToDate(1, data));
            Assert.Equal("(Отсутствует)", Converter.DateToString(Converter.CardDateMin));
            Assert.Equal("2024-03-15", Converter.DateToString(date, null, "yyyy-MM-dd"));
            // BCD fields that are out of range (day 0x45, month 0x13) decode to CardDateMin rather
            // than throwing.
            Assert.Equal(Converter.CardDateMin, Converter.BytesToDate(0, new byte[] { 0, 0, 0, 0, 0x45, 0x13, 0x24, 0 }));
        }

        [Fact]
        public void E1_IntegersStringsXorAndFlags()
        {
            byte[] data = new byte[3];
            // Int24 is little-endian: 0x123456 becomes 56 34 12.
            Converter.Int24ToBytes(0x123456, 0, data);
            Assert.Equal(new byte[] { 0x56, 0x34, 0x12 }, data);
            Assert.Equal(0x123456, Converter.BytesToInt24(0, data));

            byte[] text = new byte[8];
            // One byte per character, zero-padded. The third argument acts as an inclusive end
            // index: (1, 6) covers bytes 1 to 6, and (0, 2) keeps three characters, so a longer
            // string is cut.
            Converter.StringToBytes("Тест", 1, 6, text);
            Assert.Equal(new byte[] { 0, 0xD2, 0xE5, 0xF1, 0xF2, 0, 0, 0 }, text);
            Assert.Equal("Тест", Converter.BytesToString(1, 6, text));
            Converter.StringToBytes("Длинная строка", 0, 2, text);
            Assert.Equal("Дли", Converter.BytesToString(0, 2, text));

            // The bytes are XORed together: 0x02^0x51 = 0x53, ^0x01 = 0x52, ^0xFC = 0xAE, ^0x00 =
            // 0xAE.
            Assert.Equal(0xAE, Converter.Xor(new byte[] { 0x02, 0x51, 0x01, 0xFC, 0x00 }));

            byte[] flags = new byte[1];
            // Setting the same bit twice leaves 0x08, false clears it, and bit index 8 lies
            // outside a byte, so the call leaves the byte unchanged.
            Converter.BooleanToBit(true, 3, 0, flags);
            Converter.BooleanToBit(true, 3, 0, flags);
            Assert.Equal(0x08, flags[0]);
            Converter.BooleanToBit(false, 3, 0, flags);
            Assert.Equal(0, flags[0]);
            Converter.BooleanToBit(true, 8, 0, flags);
            Assert.Equal(0, flags[0]);

            byte[] block = new byte[16];
            // The value 100 appears at offsets 0 and 8, and its bitwise inverse at offset 4 (0x9B
            // FF FF FF is ~100 as a little-endian int).
            Converter.SetELcash(100, 0, block);
            Assert.Equal(new byte[] { 100, 0, 0, 0, 0x9B, 0xFF, 0xFF, 0xFF, 100, 0, 0, 0, 0, 0xFF, 0, 0xFF }, block);

            Assert.Equal(123456789UL, Converter.DESDeCryptInt64(Converter.DESCryptInt64(123456789UL)));
            // The second argument is the number of bytes to return after decryption.
            Assert.Equal(new byte[] { 1, 2, 3 }, Converter.DESDeCryptBytes(Converter.DESCryptBytes(new byte[] { 1, 2, 3 }), 3));
        }

        [Fact]
        public void E1_SumsInWords()
        {
            // The second argument picks the grammatical gender (1: "один", 2: "две", 3: "одно"),
            // followed by the word forms for 1, 2–4 and 5+. Only the zero case comes without
            // padding; the others are trimmed.
            Assert.Equal("ноль рублей", Converter.SummaToString(0, 1, "рубль", "рубля", "рублей"));
            Assert.Equal("двадцать один рубль", Converter.SummaToString(21, 1, "рубль", "рубля", "рублей").Trim());
            Assert.Equal("две тысячи две копейки", Converter.SummaToString(2002, 2, "копейка", "копейки", "копеек").Trim());
            Assert.Equal("пять тысяч рублей", Converter.SummaToString(5000, 1, "рубль", "рубля", "рублей").Trim());
            Assert.Equal("один миллион сто двенадцать тысяч одно окно",
                Converter.SummaToString(1112001, 3, "окно", "окна", "окон").Trim());
        }

        [Fact]
        public void E1_TimeFormats()
        {
            // Seconds are split as days, hours, minutes and seconds: 93784 = 86400 + 7200 + 180 +
            // 4, giving "1 02:03:04". With no whole day the day column is blank (3725 gives "
            // 01:02:05"). The hhmm and mmss formats drop the other parts.
            Assert.Equal("1 02:03:04", Converter.TimeToString(93784));
            Assert.Equal("   01:02:05", Converter.TimeToString(3725));
            Assert.Equal("02:03", Converter.TimeToString(93784, Converter.FormatString.hhmm));
            Assert.Equal("03:04", Converter.TimeToString(93784, Converter.FormatString.mmss));
        }

        [Fact]
        public void E2_CryptRoundTripAndWrongPassword()
        {
            string secret = Crypt.Encrypt("Секретная строка", "пароль");
            Assert.Equal("Секретная строка", Crypt.Decrypt(secret, "пароль"));
            byte[] bytes = Crypt.Encrypt(new byte[] { 1, 2, 3, 4 }, "пароль");
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, Crypt.Decrypt(bytes, "пароль"));

            string wrong;
            try { wrong = Crypt.Decrypt(secret, "другой"); }
            catch (CryptographicException) { wrong = null; }
            Assert.NotEqual("Секретная строка", wrong);
        }

        [Fact]
        public void E3_DateFormatter()
        {
            Assert.Equal("07:08:09 05.03.2024", DateFormatter.FormatDateTime(new DateTime(2024, 3, 5, 7, 8, 9)));
            // The plural form follows Russian rules: a last digit of 1 gives the singular (21),
            // 2–4 the "few" form (3), and 11–14 always the "many" form (11, 111).
            Assert.Equal("день", DateFormatter.GetTextDays(21));
            Assert.Equal("дня", DateFormatter.GetTextDays(3));
            Assert.Equal("дней", DateFormatter.GetTextDays(11));
            Assert.Equal("дней", DateFormatter.GetTextDays(111));
            Assert.Equal("часов", DateFormatter.GetTextHours(25));
            Assert.Equal("минуты", DateFormatter.GetTextMins(42));
        }

        [Fact]
        public void E4_DateTimeBCD()
        {
            // A new value is null; formatted with a pattern it prints "-".
            clDateTimeBCD value = new clDateTimeBCD();
            Assert.True(value.IsNull());
            Assert.Equal("-", value.ToString("yyyy"));
            value.SetDateTime(new DateTime(2024, 3, 15, 10, 20, 30));

            clDateTimeBCD copy = new clDateTimeBCD();
            // GetBCD yields the 8 bytes that SetBCD accepts, so copying through them must
            // reproduce the same moment.
            Assert.True(copy.SetBCD(value.GetBCD(), 0, 8));
            Assert.Equal(new DateTime(2024, 3, 15, 10, 20, 30), copy.GetDateTime());
            Assert.Equal("2024-03-15 10:20:30", copy.ToString());

            // All-zero bytes are rejected (false) and leave the copy null. The parameterless
            // ToString then prints a fixed placeholder timestamp instead of "-".
            Assert.False(copy.SetBCD(new byte[8], 0, 8));
            Assert.True(copy.IsNull());
            Assert.Equal("1910-10-10 10:10:10", copy.ToString());
        }

        [Fact]
        public void E5_InputBoxF7AcceptsF12ErasesOrCancels()
        {
            // F12 on "abc" removes one character and F7 accepts. On empty text, F12 alone closes
            // the box with "".
            Assert.Equal("ab", ShowInputBox("abc", Keys.F12, Keys.F7));
            Assert.Equal("", ShowInputBox("", Keys.F12));
        }

        private static string ShowInputBox(string text, params Keys[] keys)
        {
            // ShowBox is modal and blocks, so the input is driven from timer ticks that its
            // message loop handles. The keys have to end with one that closes the box, or ShowBox
            // never returns.
            MethodInfo keyDown = typeof(MyInputBox).GetMethod("textBox1_KeyDown", BindingFlags.Instance | BindingFlags.NonPublic);
            using (Timer timer = new Timer())
            {
                timer.Interval = 200;
                timer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        MyInputBox box = form as MyInputBox;
                        if (box == null) continue;
                        // The timer is stopped before the keys are sent so that a later tick
                        // cannot handle the same box again.
                        timer.Stop();
                        Assert.Equal("Введите текст", box.Text);
                        box.textBox1.Text = text;
                        foreach (Keys key in keys)
                            keyDown.Invoke(box, new object[] { box.textBox1, new KeyEventArgs(key) });
                        return;
                    }
                };
                timer.Start();
                return MyInputBox.ShowBox("Введите текст");
            }
        }

        [Fact]
        public void E6_WLogWritesHexAndRaisesEvent()
        {
            wLog log = new wLog();
            string prefix = null;
            byte[] received = null;
            log.OnBytes += delegate(object sender, string p, byte[] buffer) { prefix = p; received = buffer; };
            // Only the first 2 bytes are written as hex, each followed by a space, yet OnBytes
            // receives the whole buffer and the prefix.
            Assert.Equal("0A FF ", log.WriteBytes("RX", new byte[] { 0x0A, 0xFF, 0x01 }, 2, false));
            Assert.Equal("RX", prefix);
            Assert.Equal(new byte[] { 0x0A, 0xFF, 0x01 }, received);
        }

        [Fact]
        public void E7_CompatUtil()
        {
            DateTime date = new DateTime(2024, 3, 15, 10, 20, 30);
            // NO_DATE and the empty string map onto each other in both directions.
            Assert.Equal(date, CompatUtil.String2DateTime(CompatUtil.DateTime2String(date)));
            Assert.Equal("", CompatUtil.DateTime2String(CompatUtil.NO_DATE));
            Assert.Equal(CompatUtil.NO_DATE, CompatUtil.String2DateTime(""));
            Assert.Equal("15.03.2024", CompatUtil.DateTime2String(date, "dd.MM.yyyy"));
            Assert.Equal(222, CompatUtil.CRC8(new byte[0]));
            Assert.Equal(184, CompatUtil.CRC8(new byte[] { 1, 2, 3 }));
            // The first array element is bit 0, so true, false, true gives 1 + 4 = 5.
            Assert.Equal(5, CompatUtil.BitArrayToByte(new BitArray(new bool[] { true, false, true, false, false, false, false, false })));
        }
    }
}
