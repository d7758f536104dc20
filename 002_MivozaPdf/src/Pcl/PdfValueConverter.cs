/*
 * Static helpers that turn values into PDF byte or text forms and back: text strings with or
 * without a UTF-16 mark, hex strings, plain numbers, and dates in the PDF "D:" and XMP layouts.
 * Each method stands alone and keeps no state. Dates use the invariant culture and take their zone
 * offset from TimeZoneHelper.RebuildQueue.
 */
using System;
using System.Globalization;
using System.Text;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Pcl
{
	internal class PdfValueConverter
	{
		/// <summary>
		/// With RequiresUnicode true the text becomes UTF-16BE behind an FE FF mark, e.g. "A" -&gt; FE
		/// FF 00 41. Otherwise Instance encodes it. Null gives null.
		/// </summary>
		internal static byte[] EncodeTextString(string text)
		{
			byte[] byteString = null;

			if (text != null)
			{
				if (PdfEncoding.RequiresUnicode(text))
				{
					// Two bytes for each UTF-16 code unit plus the two mark bytes; GetBytes writes
					// just after the mark, at index 2.
					byteString = new byte[text.Length * 2 + 2];
					byteString[0] = 0xFE;
					byteString[1] = 0xFF;
					Encoding.BigEndianUnicode.GetBytes(text, 0, text.Length, byteString, 2);
				}
				else
				{
					byteString = PdfWinAnsiEncoding.Instance.Encode(text);
				}
			}

			return byteString;
		}

		/// <summary>
		/// An FE FF prefix decodes as big-endian UTF-16 and FF FE as little-endian, both skipping
		/// the 2 mark bytes. Anything else goes to Decode. Null content or length &lt;= 0
		/// gives "".
		/// </summary>
		internal static string DecodeTextString(byte[] content, int offset, int length)
		{
			if (content != null && length > 0)
			{
				// When offset + length runs past the array, the mark check is skipped and Decode
				// gets the range as it is.
				if (content.Length >= offset + length)
				{
					// A mark needs two bytes, so a one-byte tail goes straight to Decode.
					if (offset + 1 < content.Length)
					{
						if (content[offset] == 0xFE && content[offset + 1] == 0xFF)
						{
							return Encoding.BigEndianUnicode.GetString(content, offset + 2, length - 2);
						}
						else if (content[offset] == 0xFF && content[offset + 1] == 0xFE)
						{
							return Encoding.Unicode.GetString(content, offset + 2, length - 2);
						}
						
					}

					return PdfWinAnsiEncoding.Instance.Decode(content, offset, length);
				}
				else
				{
					return PdfWinAnsiEncoding.Instance.Decode(content, offset, length);
				}
			}

			return "";
		}


		internal static string ToHexString(byte[] content)
		{
			// Writes each byte as two uppercase hex digits inside angle brackets, so {0x0A, 0xFF}
			// gives "<0AFF>"; null or empty content gives "<>".
			StringBuilder builder = new StringBuilder();

			builder.Append("<");

			if (content != null)
			{
				for (int i = 0; i < content.Length; i++)
				{
					builder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}", content[i]);
				}
			}

			builder.Append(">");

			return builder.ToString();
		}

		internal static double ParseNumber(byte[] content, int offset, int length)
		{
			double resultValue = 0;
			double divider = 1;

			// Scans right to left, so each digit gets the next power of ten, and a dot divides
			// what has been gathered by that power, which makes those digits the fraction. For
			// "-12.5": 5 gives 5, the dot gives 0.5 and resets the divider, 2 and 1 add 2 and 10
			// for 12.5, and the minus makes it -12.5. Whitespace and other bytes are skipped and
			// don't change the place value.
			for (int i = offset + length - 1; i >= offset; i--)
			{
				switch (content[i])
				{
					case 0x20: // space
					case 0x0D: // carriage return
					case 0x0A: // line feed
						continue;

					case 0x2E: // dot
						resultValue = resultValue / divider;
						divider = 1;
						continue;

					case 0x2D: // minus
						resultValue = -resultValue;
						continue;

					case 0x30: // number
					case 0x31:
					case 0x32:
					case 0x33:
					case 0x34:
					case 0x35:
					case 0x36:
					case 0x37:
					case 0x38:
					case 0x39:
						resultValue += ((double)(content[i] - 0x30) * divider);
						divider *= 10;
						continue;

					default:
						continue;
				}
			}

			return resultValue;
		}

		internal static string FormatXmpDate(DateTime dateTime)
		{
			// DateTime.MinValue is replaced by the current time before formatting.
			if (dateTime == DateTime.MinValue)
			{
				dateTime = DateTime.Now;
			}

			string dateText = dateTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

			TimeSpan timeZone = TimeZoneHelper.RebuildQueue(dateTime);

			// Sign, hours and minutes are taken apart so that a negative offset such as minus 3
			// hours 30 prints as "-03:30" after the date text.
			string timeZoneSign = timeZone.Ticks < 0 ? "-" : "+";
			int timeZoneHour = timeZone.Hours < 0 ? -timeZone.Hours : timeZone.Hours;
			int timeZoneMinute = timeZone.Minutes < 0 ? -timeZone.Minutes : timeZone.Minutes;

			dateText = dateText + timeZoneSign + timeZoneHour.ToString("00", CultureInfo.InvariantCulture) + ":" + timeZoneMinute.ToString("00", CultureInfo.InvariantCulture);

			return dateText;
		}

		internal static string FormatPdfDate(DateTime dateTime)
		{
			// DateTime.MinValue is replaced by the current time before formatting.
			if (dateTime == DateTime.MinValue)
			{
				dateTime = DateTime.Now;
			}

			string dateText = "D:" + dateTime.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);

			TimeSpan timeZone = TimeZoneHelper.RebuildQueue(dateTime);

			string timeZoneSign = timeZone.Ticks < 0 ? "-" : "+";
			int timeZoneHour = timeZone.Hours < 0 ? -timeZone.Hours : timeZone.Hours;
			int timeZoneMinute = timeZone.Minutes < 0 ? -timeZone.Minutes : timeZone.Minutes;

			// The PDF layout puts an apostrophe after the hours and after the minutes, so a +05:30
			// offset ends the text with +05'30'.
			dateText = dateText + timeZoneSign + timeZoneHour.ToString("00", CultureInfo.InvariantCulture) + "'" + timeZoneMinute.ToString("00", CultureInfo.InvariantCulture) + "'";

			return dateText;
		}

		internal static DateTime ParsePdfDate(string dateText)
		{
			DateTime dateTime = DateTime.MinValue;

			// Null or empty text returns DateTime.MinValue.
			if (dateText != "" && dateText != null)
			{
				if (dateText.StartsWith("D:"))
				{
					dateText = dateText.Substring(2);
				}

				// The zone part starts at the first '+', '-' or 'Z'. The text before it must be
				// the full 14-digit yyyyMMddHHmmss form, because ParseExact rejects shorter text.
				int index = dateText.IndexOfAny(new char[] { '+', '-', 'Z' });
				string timeZoneText = "";

				if (index != -1)
				{
					timeZoneText = dateText.Substring(index);
					dateText = dateText.Substring(0, index);
				}

				int timeZoneSign = 1;

				if (timeZoneText.Length > 0 && !timeZoneText.StartsWith("Z"))
				{
					if (timeZoneText.StartsWith("-"))
					{
						timeZoneSign = -1;
					}

					timeZoneText = timeZoneText.Substring(1);
					timeZoneText = timeZoneText.Replace("'", "");
				}
				else
				{
					// No zone, or 'Z', is handled as a zero offset.
					timeZoneText = "0000";
				}

				// On an exception the method returns what dateTime held at that point: MinValue if
				// the date part failed, or the unadjusted parsed date if the zone part failed.
				try
				{
					dateTime = DateTime.ParseExact(dateText, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
					int hours = timeZoneSign * int.Parse(timeZoneText.Substring(0, 2));
					int minutes = timeZoneSign * int.Parse(timeZoneText.Substring(2, 2));
					// Subtracting the offset turns the stated time into UTC, so 12:00 at +02'00
					// becomes 10:00. ToLocalTime treats this unspecified-kind value as UTC and
					// converts it to the machine's zone.
					dateTime = dateTime.AddHours(-hours);
					dateTime = dateTime.AddMinutes(-minutes);
					dateTime = dateTime.ToLocalTime();
				}
				catch
				{ }
			}

			return dateTime;
		}
	}
}
