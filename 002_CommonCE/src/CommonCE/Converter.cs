/*
 * Converts card and device fields between .NET values and byte arrays: packed BCD dates and
 * numbers, BitConverter-order integers, fixed-width strings, bit flags and a 16-byte
 * value-with-complement block. Dates use CardDateMin as the empty marker, so BytesToDate,
 * DateToBytes and DateToString agree on which bytes mean no date. TripleDES helpers encrypt and
 * decrypt with the class's fixed key and IV. The class also formats second counts as day and time
 * strings and spells integer amounts as Russian words, three digits at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Sydevia.ParkMaster.Common.Compat
{		
	public partial class Converter
	{
		/// <summary>
		/// Trimmed from both ends of strings read from or written to byte fields: character code
		/// 167 and NUL.
		/// </summary>
		private static readonly char[] whiteSymbols = new[] { Convert.ToChar(167), Convert.ToChar(0) };

		/// <summary>
		/// Base year for the BCD year byte; BytesToDate adds it, so byte 0x05 gives year 2005.
		/// </summary>
		public static readonly int CardYearMin = 2000;
		/// <summary>
		/// Empty-date marker: BytesToDate returns it for all-zero or invalid bytes, DateToBytes
		/// writes eight zero bytes for it or anything earlier, and DateToString shows the null text
		/// for it.
		/// </summary>
		public static readonly DateTime CardDateMin = new DateTime(CardYearMin, 1, 1, 0, 0, 0, 0);

		public const string CardDateMinString = "2000-01-01";
		public const string CardTimeMinString = "00:00:00";

		/// <summary>
		/// High nibble times ten plus low nibble, so 0x59 gives 59; nibbles above 9 are not
		/// rejected, and 0x1A gives 20.
		/// </summary>
		private static int BCDToInt(byte bIn)
		{
			return (bIn / 16) * 10 + bIn - (bIn / 16) * 16;
		}

		/// <summary>
		/// Two BCD bytes as a four-digit number, with the first byte holding the upper two digits:
		/// {0x12, 0x34} gives 1234.
		/// </summary>
		public static short BCDToShort(int start, byte[] data)
		{
			short tens = (short)BCDToInt(data[start]);
			short ones = (short)BCDToInt(data[start + 1]);
			return (short)(tens * 100 + ones);
		}

		/// <summary>
		/// 1234 splits into 12 and 34 and is written as 0x12, 0x34; IntToBCD keeps two digits per
		/// byte, so 12345 is stored as 2345.
		/// </summary>
		public static void ShortToBCD(short value, int start, byte[] data)
		{
			int tens = value / 100;
			int ones = value - tens * 100;
			data[start] = IntToBCD(tens);
			data[start + 1] = IntToBCD(ones);
		}

		/// <summary>
		/// Запись короткого целого в поток
		/// </summary>
		/// <param name="stream">Поток</param>
		/// <param name="value">Значение</param>
		public static void WriteShortToStream(Stream stream, short value)
		{
			// BitConverter writes the two bytes in the machine's native byte order.
			byte[] data = BitConverter.GetBytes(value);
			stream.Write(data, 0, data.Length);
		}

		public static byte Xor(byte[] message)
		{
			// XORs every byte except the last: {0x01, 0x02, 0x04, 0x08} gives 0x07. With one or
			// two bytes only the first byte is returned, and an empty array throws here.
			byte xor = message[0];
			for (uint i = 1; i < message.Length - 1; i++) xor ^= message[i];
			return xor;
		}

		/// <summary>
		/// Запись целого в поток
		/// </summary>
		/// <param name="stream">Поток</param>
		/// <param name="value">Значение</param>
		public static void WriteIntToStream(Stream stream, uint value)
		{
			byte[] data = BitConverter.GetBytes(value);
			stream.Write(data, 0, data.Length);
		}

		/// <summary>
		/// Работа с бит-флагами
		/// Устанавливает или снимает бит-флаг в переданном массиве байтов
		/// </summary>
		/// <param name="value">True - бит-флаг устанавливается, False - снимается</param>
		/// <param name="index">Порядковый номер флага в байте</param>
		/// <param name="start">Позиция в массиве байтов</param>
		/// <param name="data">Массив байтов</param>
		public static void BooleanToBit(bool value, byte index, short start, byte[] data)
		{
			// Index 8 or above leaves the byte unchanged.
			if (index < 8)
			{
				var bits = new byte[] { 0x01, 0x02, 0x04, 0x08, 0x10, 0x20, 0x40, 0x80 };
				// The mask is added or subtracted only when the bit differs from the requested
				// state, which sets or clears it: 0x05 with index 1 and true becomes 0x07, and a
				// repeated call keeps 0x07.
				if ((data[start] & bits[index]) == bits[index])
				{
					if (!value) data[start] -= bits[index];
				}
				else
				{
					if (value) data[start] += bits[index];
				}
			}
		}

		public static byte BooleanToByte(bool value)
		{
			return (byte)(value ? 1 : 0);
		}

		/// <summary>
		/// The eight bytes of the value are encrypted in the provider's default CBC mode with PKCS7
		/// padding, so the result is 16 bytes, the length DESDeCryptInt64 reads back.
		/// </summary>
		public static byte[] DESCryptInt64(ulong data)
		{
			var ms = new MemoryStream();
			var cs = new CryptoStream(ms, new TripleDESCryptoServiceProvider().CreateEncryptor(cameraKey, cameraIV), CryptoStreamMode.Write);
			var writer = new BinaryWriter(cs);
			writer.Write(data);
			// Closing the writer also closes the CryptoStream, which flushes the final padded
			// block; ToArray still works after the MemoryStream is closed.
			writer.Close();
			cs.Close();
			ms.Close();
			return ms.ToArray();
		}

		/// <summary>
		/// BinaryWriter.Write(byte[]) adds no length prefix, so padding brings n bytes up to the
		/// next multiple of eight above n: 5 bytes become 8, and 8 bytes become 16.
		/// </summary>
		public static byte[] DESCryptBytes(byte[] data)
		{
			var ms = new MemoryStream();
			var cs = new CryptoStream(ms, new TripleDESCryptoServiceProvider().CreateEncryptor(cameraKey, cameraIV), CryptoStreamMode.Write);
			var writer = new BinaryWriter(cs);
			writer.Write(data);
			writer.Close();
			cs.Close();
			ms.Close();
			return ms.ToArray();
		}

		public static UInt64 DESDeCryptInt64(byte[] arr)
		{
			// Only the first 16 bytes are decrypted, matching DESCryptInt64's output; a shorter
			// array throws when the MemoryStream is built.
			var ms = new MemoryStream(arr, 0, 16);
			var cs = new CryptoStream(ms, new TripleDESCryptoServiceProvider().CreateDecryptor(cameraKey, cameraIV), CryptoStreamMode.Read);
			var reader = new BinaryReader(cs);
			ulong res = 0;
			res = reader.ReadUInt64();
			reader.Close();
			cs.Close();
			ms.Close();
			return res;
		}

		/// <summary>
		/// Преобразование 8 байтов в дату и время
		/// </summary>
		/// <param name="start">Позиция в массиве байтов</param>
		/// <param name="data">Массив байтов</param>
		/// <returns>MinCardDate в случае ошибки</returns>
		public static DateTime BytesToDate(int start, byte[] data)
		{
			DateTime AUdatetime;
			try
			{
				// Byte layout: 0 seconds, 1 minutes, 2 hours, 3 weekday (not read), 4 day, 5
				// month, 6 years after CardYearMin, 7 daylight flag (not read). For example, 0x30,
				// 0x45, 0x12 in bytes 0 to 2 give 12:45:30, and 0x31 in byte 6 gives year 2031.
				int day = BCDToInt(data[start + 4]);
				int month = BCDToInt(data[start + 5]);
				int year = BCDToInt(data[start + 6]) + CardYearMin;
				int hour = BCDToInt(data[start + 2]);
				int min = BCDToInt(data[start + 1]);
				int sec = BCDToInt(data[start]);
				// Every decoded part is non-negative, so the sum equals CardYearMin only when all
				// six bytes are zero, which is what DateToBytes writes for an empty date.
				if (year + month + day + hour + min + sec == CardYearMin)
				{
					return CardDateMin;
				}
				else
				{
					AUdatetime = new DateTime(year, month, day, hour, min, sec);
				}
			}
			catch
			{
				// Parts out of range, such as month 0 or day 32, and a start too near the array
				// end throw; both fall back to CardDateMin, the same value as an empty field.
				AUdatetime = CardDateMin;
			}
			return AUdatetime;
		}

		public static Int16 BytesToInt16(int start, byte[] data)
		{
			return BitConverter.ToInt16(data, start);
		}

		public static Int32 BytesToInt24(int start, byte[] data)
		{
			// Three bytes go into a four-byte buffer whose top byte stays zero, so on
			// little-endian machines the result runs from 0 to 16777215: FF FF FF gives 16777215.
			byte[] src = new byte[4];
			Array.Copy(data, start, src, 0, 3);
			return BitConverter.ToInt32(src, 0);
		}

		public static Int32 BytesToInt32(int start, byte[] data)
		{
			return BitConverter.ToInt32(data, start);
		}

		public static Int64 BytesToInt64(int start, byte[] data)
		{
			return BitConverter.ToInt64(data, start);
		}

		public static string BytesToString(int start, int end, byte[] data)
		{
			// end is inclusive, so start 0 and end 9 decode ten bytes; whiteSymbols are trimmed
			// first and whitespace after, which removes NUL or space padding from both ends.
			return CommonConst.EncodingRUS.GetString(data, start, (end - start + 1)).Trim(whiteSymbols).Trim();
		}

		public static bool ByteToBoolean(byte value)
		{
			// Only exactly 1 is true; 2 or 0xFF read as false.
			return (value == 1) ? true : false;
		}

		/// <summary>
		/// Преобразование даты и времени в 8 байтов
		/// </summary>
		/// <param name="value">Дата и время</param>
		/// <param name="start">Позиция в массиве байтов</param>
		/// <param name="data">Массив байтов</param>
		public static void DateToBytes(DateTime value, int start, byte[] data)
		{
			int dayofweek;
			// Weekday is stored as 1 to 7 with Sunday as 7, instead of .NET's 0.
			if (value.DayOfWeek == DayOfWeek.Sunday)
			{
				dayofweek = 7;
			}
			else
			{
				dayofweek = (int)value.DayOfWeek;
			}
			// Byte 7 is 0 when the local time zone observes daylight saving time at this moment
			// and 1 otherwise; BytesToDate ignores it.
			int daylight = TimeZone.CurrentTimeZone.IsDaylightSavingTime(value) ? 0 : 1;

			// Dates at or before CardDateMin become eight zero bytes, which BytesToDate turns back
			// into CardDateMin.
			if (DateTime.Compare(value, CardDateMin) > 0)
			{
				var temp = new byte[8];
				temp[0] = IntToBCD(value.Second);
				temp[1] = IntToBCD(value.Minute);
				temp[2] = IntToBCD(value.Hour);
				temp[3] = IntToBCD(dayofweek);
				temp[4] = IntToBCD(value.Day);
				temp[5] = IntToBCD(value.Month);
				// Only the last two digits of the year are kept, so 2031 is stored as 0x31, and
				// the year reads back unchanged only from 2000 to 2099.
				temp[6] = IntToBCD(value.Year);
				temp[7] = IntToBCD(daylight);
				temp.CopyTo(data, start);
			}
			else
			{
                Array.Clear(data, start, 8);
			}
		}

		public static string DateToString(DateTime value)
		{
			return DateToString(value, "(Отсутствует)");
		}
		public static string DateToString(DateTime value, string nullValue)
		{
            return DateToString(value, nullValue, null);
		}

        public static string DateToString(DateTime value, string nullValue, string formatDate)
        {
            if (String.IsNullOrEmpty(nullValue))
                nullValue = "";

            // CardDateMin and earlier dates count as empty and return nullValue instead of being
            // formatted.
            if (DateTime.Compare(value, CardDateMin) <= 0)
                return nullValue;

            return Util.DateTime2String(value, formatDate);
        }        

		/// <summary>
		/// Преобразование целого в 2 байта
		/// </summary>
		/// <param name="value">Целочисленное знаковое</param>
		/// <param name="start">Позиция в массиве байтов</param>
		/// <param name="data">Массив байтов для реузльтата</param>
		public static void Int16ToBytes(int value, int start, byte[] data)
		{
			// GetBytes(int) gives four bytes, and only the first two are kept; on little-endian
			// machines these are the low 16 bits, so 65537 writes 01 00.
			Array.Copy(BitConverter.GetBytes(value), 0, data, start, 2);
		}

		/// <summary>
		/// Преобразование целого в 3 байта
		/// </summary>
		/// <param name="value">Целочисленное знаковое</param>
		/// <param name="start">Позиция в массиве байтов</param>
		/// <param name="data">Массив байтов для реузльтата</param>
		public static void Int24ToBytes(int value, int start, byte[] data)
		{
			byte[] res = BitConverter.GetBytes(value);
			// Only the low three bytes are written: -1 becomes FF FF FF, which BytesToInt24 reads
			// back as 16777215.
			Array.Copy(res, 0, data, start, 3);
		}

		/// <summary>
		/// Преобразование целого в 4 байта
		/// </summary>
		/// <param name="value">Целочисленное знаковое</param>
		/// <param name="start">Позиция в массиве байтов</param>
		/// <param name="data">Массив байтов для реузльтата</param>
		public static void Int32ToBytes(int value, int start, byte[] data)
		{
			BitConverter.GetBytes(value).CopyTo(data, start);
		}

		/// <summary>
		/// Преобразование длинного целого в 8 байтов
		/// </summary>
		/// <param name="value">Целочисленное знаковое</param>
		/// <param name="start">Позиция в массиве байтов</param>
		/// <param name="data">Массив байтов для реузльтата</param>
		public static void Int64ToBytes(long value, int start, byte[] data)
		{
			BitConverter.GetBytes(value).CopyTo(data, start);
		}

		private static byte IntToBCD(int value)
		{
			byte res;
			// All but the last two decimal digits are dropped, and tens go in the high nibble: 123
			// becomes 23, stored as 0x23.
			value -= value / 100 * 100;
			res = (byte)(value / 10);
			byte low = (byte)(value - res * 10);
			return (byte)(low + (res << 4));
		}

		public static void SetELcash(long value, short start, byte[] data)
		{
			// Builds 16 bytes at start: the value as a 4-byte int, its bitwise complement, the
			// value again, then 0xff00ff00, whose bytes in little-endian order are 00 FF 00 FF.
			// The long is cast to int, and 5 gives 05 00 00 00, FA FF FF FF, 05 00 00 00.
			UInt32 mask = 0xff00ff00;
			List<byte> arr = new List<byte>(16);
			arr.AddRange(BitConverter.GetBytes((int)value));
			arr.AddRange(BitConverter.GetBytes(~(int)value));
			arr.AddRange(BitConverter.GetBytes((int)value));
			arr.AddRange(BitConverter.GetBytes(mask));
			arr.CopyTo(data, start);
		}

		public static byte[] StringToBytes(string value)
		{
			// whiteSymbols are trimmed before encoding; a null value throws on Trim.
			return CommonConst.EncodingRUS.GetBytes(value.Trim(whiteSymbols));
		}

		public static void StringToBytes(string value, int start, int end, byte[] data)
		{
            // Fills the inclusive range start..end as a fixed-width field: shorter text is padded
            // with zero bytes and longer text is cut. Start 4 and end 7 hold four bytes, so only
            // the first four encoded bytes of "ABCDEF" are kept.
            Array.Clear(data, start, end - start + 1);
            byte[] tmp = StringToBytes(value);
            byte[] trg = new byte[(end - start + 1)];
            if (tmp.Length < trg.Length)
                tmp.CopyTo(trg, 0);
            else
                Array.Copy(tmp, 0, trg, 0, (end - start + 1));
			Array.Copy(trg, 0, data, start, (end - start + 1));
		}

		/// <summary>
		/// Spells the amount in Russian words, followed by the matching form of the unit noun. rod
		/// sets the gender of one and two (1 masculine, 2 feminine, 3 neuter), and the three forms
		/// go with counts ending in 1, in 2 to 4, and all others including 11 to 19.
		/// </summary>
		public static string SummaToString(int source, int rod, string word1, string word2To4, string word5To10)
		{
			string summa;
			int tempValue = source;
			if (source == 0)
			{
				summa = string.Format("ноль {0}", word5To10.Trim());
			}
			else
			{
				summa = "";
				// Groups of three digits are handled from the lowest up, each prepended, with
				// feminine forms for thousands. With rod 1 and forms рубль/рубля/рублей, 1234
				// becomes "двести тридцать четыре рубля " and then "одна тысяча двести тридцать
				// четыре рубля".
				summa = SummaStringThree(summa, ref tempValue, rod, word1, word2To4, word5To10);
				if (tempValue != 0)
				{
					summa = SummaStringThree(summa, ref tempValue, 2, "тысяча", "тысячи", "тысяч");
					if (tempValue != 0)
					{
						summa = SummaStringThree(summa, ref tempValue, 1, "миллион", "миллиона", "миллионов");
						if (tempValue != 0)
						{
							// An int tops out near 2.1 billion, so billions are the last group
							// needed.
							summa = SummaStringThree(summa, ref tempValue, 1, "миллиард", "миллиарда", "миллиардов");
						}
					}
				}
			}
			return summa;
		}

		private static string SummaStringThree(string summa, ref int tempValue, int rod, string w1, string w2To4, string w5To10)
		{
			string desyatkiStr = string.Empty;
			string sotniStr = string.Empty;
			// Takes the lowest three digits and divides tempValue by 1000 through the ref
			// parameter, so the caller sees what remains.
			int ostatok = tempValue % 1000;
			tempValue = tempValue / 1000;
			// A zero group adds nothing unless it is the lowest, which starts summa with the third
			// form alone; 1000000 becomes "один миллион рублей", skipping the zero thousands.
			if (ostatok == 0)
			{
				if (string.IsNullOrEmpty(summa))
				{
					summa = w5To10 + " ";
				}
			}
			else
			{
				// The third form is the default; only units 1 to 4 outside the teens switch to the
				// first or second.
				string tempPush = w5To10;
				//  сотни
				int sotni = ostatok / 100;
				switch (sotni)
				{
					case 0:
						sotniStr = "";
						break;
					case 1:
						sotniStr = "сто ";
						break;
					case 2:
						sotniStr = "двести ";
						break;
					case 3:
						sotniStr = "триста ";
						break;
					case 4:
						sotniStr = "четыреста ";
						break;
					case 5:
						sotniStr = "пятьсот ";
						break;
					case 6:
						sotniStr = "шестьсот ";
						break;
					case 7:
						sotniStr = "семьсот ";
						break;
					case 8:
						sotniStr = "восемьсот ";
						break;
					case 9:
						sotniStr = "девятьсот ";
						break;
				}
				ostatok = ostatok % 100;
				var desyatki = ostatok / 10;
				string edinici = "";

				switch (desyatki)
				{
					case 0:
						desyatkiStr = "";
						break;
					// Ten to nineteen are single words, and the units step is skipped for them, so
					// 12 keeps the third noun form.
					case 1:
						switch (ostatok)
						{
							case 10:
								desyatkiStr = "десять ";
								break;
							case 11:
								desyatkiStr = "одиннадцать ";
								break;
							case 12:
								desyatkiStr = "двенадцать ";
								break;
							case 13:
								desyatkiStr = "тринадцать ";
								break;
							case 14:
								desyatkiStr = "четырнадцать ";
								break;
							case 15:
								desyatkiStr = "пятнадцать ";
								break;
							case 16:
								desyatkiStr = "шестнадцать ";
								break;
							case 17:
								desyatkiStr = "семнадцать ";
								break;
							case 18:
								desyatkiStr = "восемнадцать ";
								break;
							case 19:
								desyatkiStr = "девятнадцать ";
								break;
						}
						break;
					case 2:
						desyatkiStr = "двадцать ";
						break;
					case 3:
						desyatkiStr = "тридцать ";
						break;
					case 4:
						desyatkiStr = "сорок ";
						break;
					case 5:
						desyatkiStr = "пятьдесят ";
						break;
					case 6:
						desyatkiStr = "шестьдесят ";
						break;
					case 7:
						desyatkiStr = "семьдесят ";
						break;
					case 8:
						desyatkiStr = "восемьдесят ";
						break;
					case 9:
						desyatkiStr = "девяносто ";
						break;
				}
				if (desyatki != 1)
				{
					int edini = ostatok % 10;
					switch (edini)
					{
						case 1:
							// A rod outside 1 to 3 leaves the word for one empty but still picks
							// the singular noun.
							switch (rod)
							{
								case 1:
									edinici = "один ";
									break;
								case 2:
									edinici = "одна ";
									break;
								case 3:
									edinici = "одно ";
									break;
							}
							tempPush = w1;
							break;
						case 2:
							edinici = rod == 2 ? "две " : "два ";
							tempPush = w2To4;
							break;
						case 3:
							edinici = "три ";
							tempPush = w2To4;
							break;
						case 4:
							edinici = "четыре ";
							tempPush = w2To4;
							break;
						case 5:
							edinici = "пять ";
							break;
						case 6:
							edinici = "шесть ";
							break;
						case 7:
							edinici = "семь ";
							break;
						case 8:
							edinici = "восемь ";
							break;
						case 9:
							edinici = "девять ";
							break;
					}
				}
				// Group words, then the noun, then the earlier text; trimming summa drops a lower
				// group's trailing space, but a single-group result still ends with one.
				summa = string.Format("{0}{1}{2}{3} {4}", sotniStr, desyatkiStr, edinici, tempPush.Trim(), summa.Trim());
			}
			return summa;
		}

		/// <summary>
		/// Перевод количества секунд в строку
		/// </summary>
		/// <param name="secs">Количество секунд</param>
		/// <returns>Возвращает строку вида "7 21:48:34"</returns>		
		[Obsolete("Please use TimeToString(int secs) method.")]
		public static string TimeToChar(int secs)
		{
			return TimeToString(secs);
		}

		/// <summary>
		/// Перевод количества секунд в строку
		/// </summary>
		/// <param name="seconds">Количество секунд</param>
		/// <returns>Возвращает строку вида "7 21:48:34","7", "21:48"</returns>		
		public static string TimeToString(int seconds)
		{
			return TimeToString(seconds, FormatString.d_hhmmss);
		}

		/// <summary>
		/// Перевод количества секунд в строку
		/// </summary>
		/// <param name="seconds">Количество секунд</param>
		/// <returns>"7 21:48:34","7", "21:48", "48:34"</returns>		
		public static string TimeToString(int seconds, FormatString format)
		{
			// 683314 seconds gives 7 days, 21 hours, 48 minutes and 34 seconds, so the default
			// layout prints "7 21:48:34".
			var dayseconds = seconds % 86400;
			var day = seconds / 86400;
			var hour = (short)(dayseconds / 3600);
			dayseconds = dayseconds - hour * 3600;
			var min = (short)(dayseconds / 60);
			var sec = (short)(dayseconds - min * 60);
			switch (format)
			{
				case FormatString.d_hhmmss:
					if (day != 0)
					{
						return string.Format("{0} {1:D2}:{2:D2}:{3:D2}", day, hour, min, sec);
					}
					else
					{
						// With no days, three spaces stand in place of the day count.
						return string.Format("   {0:D2}:{1:D2}:{2:D2}", hour, min, sec);
					}
				// hhmm and mmss leave out days, so 90000 seconds prints "01:00" in hhmm.
				case FormatString.hhmm:
					return string.Format("{0:D2}:{1:D2}", hour, min);
				case FormatString.mmss:
					return string.Format("{0:D2}:{1:D2}", min, sec);
			}
			// Reached only for FormatString values outside the three named ones.
			return String.Empty;
		}

        /// <summary>
        /// Метод дешифрования массива байтов
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static byte[] DESDeCryptBytes(byte[] arr, int count)
        {
            // Decrypts the whole array with the class key and IV and returns up to count bytes;
            // ReadBytes returns fewer when the decrypted data is shorter than count.
            var ms = new MemoryStream(arr, 0, arr.Length);
            var cs = new CryptoStream(ms, new TripleDESCryptoServiceProvider().CreateDecryptor(cameraKey, cameraIV), CryptoStreamMode.Read);
            var reader = new BinaryReader(cs);
            byte[] res = reader.ReadBytes(count);
            reader.Close();
            cs.Close();
            ms.Close();
            return res;
        }       


		#region "Описатели полей"

		/// <summary>
		/// Layouts accepted by TimeToString(int, FormatString).
		/// </summary>
		public enum FormatString : byte
		{
			d_hhmmss = 0,
			hhmm = 1,
			mmss = 2,
		}

		/// <summary>
		/// Ключ для расшифровки сообщений камер
		/// </summary>
		private static readonly byte[] cameraKey = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d, 0x0e, 0x0f, 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18 };
        /// <summary>
        /// Paired with cameraKey in every encryptor and decryptor here; data encrypted under
        /// another key or IV will not decrypt with these.
        /// </summary>
        private static readonly byte[] cameraIV = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };

		#endregion
    }
}
