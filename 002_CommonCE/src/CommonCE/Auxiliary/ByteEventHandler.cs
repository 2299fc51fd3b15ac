namespace Sydevia.ParkMaster.Common.Auxilliary
{
	/// <summary>
	/// Обработчик события вывода байтов
	/// </summary>
	public delegate void ByteEventHandler(object sender, string prefix, byte[] buffer);
}
