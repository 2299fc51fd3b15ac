// Заглушка (stand-in) внешней библиотеки OpenNETCF.Security.Cryptography, которую не раздаёт ни один реестр пакетов.
// Содержит только члены, вызываемые классом Crypt (002_CommonCE); работу выполняет
// System.Security.Cryptography.PasswordDeriveBytes из .NET Framework.
namespace OpenNETCF.Security.Cryptography
{
    /// <summary>
    /// Получение ключа из пароля
    /// </summary>
    public class PasswordDeriveBytes
    {
        private System.Security.Cryptography.PasswordDeriveBytes _derive;

        public PasswordDeriveBytes(string strPassword, byte[] rgbSalt)
        {
            _derive = new System.Security.Cryptography.PasswordDeriveBytes(strPassword, rgbSalt);
        }

        public byte[] GetBytes(int cb)
        {
            return _derive.GetBytes(cb);
        }
    }
}
