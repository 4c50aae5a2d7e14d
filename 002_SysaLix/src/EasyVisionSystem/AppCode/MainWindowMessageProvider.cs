using SysaLix.EVSLib.Message;
using System;
using System.Linq;
using System.Windows.Forms;

namespace SysaLix.EasyVisionSystem.AppCode
{
    /// <summary>
    /// Shows the errors and warnings of the message centre in the main window's message lines.
    /// </summary>
    public class MainWindowMessageProvider : IMessageProvider
    {
        public MessageMode Mode { get; } = MessageMode.Default;

        public void Show(MessageEventArgs message)
        {
            if (message == null || (message.Mode & Mode) != Mode || message.Type != MessageType.Error && message.Type != MessageType.Warn)
                return;
            var frmMain = Application.OpenForms.OfType<FrmMain>().FirstOrDefault();
            frmMain?.BeginInvoke(new Action(() => frmMain.ShowMessage($"{message.MessageTime:HH:mm:ss} {message.Title?.Trim()}")));
        }

        public void Dispose()
        {
        }
    }
}
