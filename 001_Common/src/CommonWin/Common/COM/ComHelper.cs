/*
 * Builds a list of the machine's serial port names of the form COM0 to COM254, ordered by number
 * rather than as text; names that don't match this form are left out.
 */
using System.Collections;
using System.IO.Ports;

namespace Briririx.ParkMaster.Common.COM
{
	public class ComHelper
	{
		private ComHelper() {}

		public static ArrayList PortNames
		{
			get 
			{
				ArrayList result = new ArrayList();
				try
				{
					string[] ports = SerialPort.GetPortNames();
					// сортируем результат в порядке "1", "2", "3", ..., "10", "11"
					for (int i = 0; i < 255; ++i) 
					{
						// Each exact match is added, so ports reported as COM10, COM2 come out as
						// COM2 at i=2, then COM10 at i=10.
						for (int j = 0 ; j < ports.Length ; ++j) 
						{
							if (ports[j].ToString() == "COM" + i) result.Add(ports[j]);
						}
					}
				}
				finally
				{
					if (result == null) result = new ArrayList();
				}
				return result;
			}
		}
	}
}
