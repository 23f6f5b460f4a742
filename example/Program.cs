using System;
using System.Windows.Forms;
using DemoCommon.Diagram;

namespace DemoCommon.Example
{
    // The library's example: a borderless form with a title bar.
    // Arguments: the title text, then "controlbox" for the control-box layout.
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Form form = new Form();
            form.FormBorderStyle = FormBorderStyle.None;

            TitlePanel titlePanel = new TitlePanel(form);
            titlePanel.TitleText = args.Length > 0 ? args[0] : String.Empty;
            titlePanel.ControlBox = args.Length > 1 && args[1] == "controlbox";
            form.Controls.Add(titlePanel);

            Application.Run(form);
        }
    }
}
