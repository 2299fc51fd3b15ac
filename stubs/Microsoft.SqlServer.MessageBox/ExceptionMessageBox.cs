// Заглушка (stand-in) внешней библиотеки Microsoft.SqlServer.MessageBox (ExceptionMessageBox),
// которую не раздаёт ни один реестр пакетов. Содержит только члены, вызываемые Util (001_Common):
// показывает обычное окно сообщения Windows Forms с текстом исключения и его вложенных исключений.
using System;
using System.Text;
using System.Windows.Forms;

namespace Microsoft.SqlServer.MessageBox
{
    /// <summary>
    /// Значок окна сообщения
    /// </summary>
    public enum ExceptionMessageBoxSymbol
    {
        None,
        Information,
        Warning,
        Error
    }

    /// <summary>
    /// Окно сообщения об исключении
    /// </summary>
    public class ExceptionMessageBox
    {
        private Exception _message;

        public string Caption;

        public ExceptionMessageBoxSymbol Symbol = ExceptionMessageBoxSymbol.Error;

        public ExceptionMessageBox(Exception exception)
        {
            _message = exception;
            Caption = exception.Source;
        }

        public ExceptionMessageBox(string text)
            : this(new Exception(text))
        {
        }

        public DialogResult Show(IWin32Window owner)
        {
            StringBuilder text = new StringBuilder(_message.Message);
            for (Exception inner = _message.InnerException; inner != null; inner = inner.InnerException)
                text.AppendLine().Append(inner.Message);
            MessageBoxIcon icon = MessageBoxIcon.None;
            if (Symbol == ExceptionMessageBoxSymbol.Information) icon = MessageBoxIcon.Information;
            else if (Symbol == ExceptionMessageBoxSymbol.Warning) icon = MessageBoxIcon.Warning;
            else if (Symbol == ExceptionMessageBoxSymbol.Error) icon = MessageBoxIcon.Error;
            return System.Windows.Forms.MessageBox.Show(owner, text.ToString(), Caption ?? string.Empty, MessageBoxButtons.OK, icon);
        }
    }
}
