/*
 * Shows or hides a bubble notice by broadcasting on MVVM Light's default messenger: Show sends a
 * BubbleMsg carrying text, type and display time with token "ShowBubble", and Hide sends an empty
 * string with token "HideBubble".
 */
using System;
using GalaSoft.MvvmLight.Messaging;

public static class BubbleEx
{
    public static void Show(string text, int type = 3, int activeTime = 2000)
    {
        var bMsg = new BubbleMsg();
        bMsg.Text = text;
        bMsg.ActiveTime = activeTime;
        bMsg.Type = type;
        Messenger.Default.Send<BubbleMsg>(bMsg, "ShowBubble");
    }

    public static void Hide()
    {
        Messenger.Default.Send<string>(string.Empty, "HideBubble");
    }
}

public class BubbleMsg
{
    public string Text { get; set; }
    public int Type { get; set; }
    public int ActiveTime { get; set; }
}
