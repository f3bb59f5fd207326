/*
 * Gives view models a base with three notifications. Property changes and message-box requests go
 * to the subscribers of each instance, while status-bar messages go through one static event
 * shared by every instance.
 */
using System.ComponentModel;

namespace TOUPublic.Public.Tool
{
    public delegate void MessageBroadCastHandler(object sender, string message);
    public delegate void MsgBroadCastWithoutSenderHandler(string message);

    /// <summary>
    /// 视图模型基类：属性变更通知，消息框广播（窗口订阅后弹出提示）与状态栏消息广播（不带发送者）
    /// </summary>
    public class NotityHelper : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>窗口订阅：弹出消息框</summary>
        public event MessageBroadCastHandler MessageBoxBroadCastEvent;

        /// <summary>主窗口订阅：状态栏消息</summary>
        public static event MsgBroadCastWithoutSenderHandler MsgBroadCastWithoutSenderEvent;

        protected void RisPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RisMessageBoxBroadCastEvent(string message)
        {
            MessageBoxBroadCastEvent?.Invoke(this, message);
        }

        protected void RisMsgBroadCastWithoutSenderEvent(string message)
        {
            // Being static, this event holds its subscribers for the life of the process and
            // reaches them from any instance. With no subscribers, the call does nothing.
            MsgBroadCastWithoutSenderEvent?.Invoke(message);
        }
    }
}
