/*
 * Renders the first Len bytes of a buffer as two-digit uppercase hex text, hands it to
 * Trace.Assert and raises OnBytes with the prefix and the full buffer; exceptions are swallowed
 * and the text built so far is returned.
 */
namespace Sydevia.ParkMaster.Common.Auxilliary
{
	/// <summary>
	/// Самодельный логгер - вывод байтов в Output
	/// </summary>	
	public class wLog
	{
		private ByteEventHandler d;

		public event ByteEventHandler OnBytes
		{
			add
			{
				lock (this) { d += value; }
			}
			remove
			{
				lock (this) { d -= value; }
			}
		}

		public string WriteBytes(string prefix, byte[] buffer, int Len, bool isNewLn)
		{
			string temps = "";
			try
			{
				for (int i = 0; i < Len; i++)
				{
					temps = temps + buffer[i].ToString("X").PadLeft(2, '0') + " ";
				}
				System.Diagnostics.Trace.Assert(true, prefix, temps);

				if (d != null) d(this, prefix, buffer);
			}
			catch { }
			return temps;
		}
	}
}
