// Пример библиотеки CommonCE: запрашивает текст окном MyInputBox (F7 или «Ок» - принять, F12 - стереть символ / отменить)
// и печатает введённое.
using System;
using Sydevia.ParkMaster.Common.Components;

namespace InputBoxExample
{
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string text = MyInputBox.ShowBox(args.Length > 0 ? args[0] : "Введите текст");
            Console.WriteLine("Введено: " + text);
        }
    }
}
