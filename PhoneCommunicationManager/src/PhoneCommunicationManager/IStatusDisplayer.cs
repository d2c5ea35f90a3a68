/*
 * Declares status-bar setters for state text (one string or an array), action text and an Int32
 * progress percent.
 */
using System;
namespace PhoneCommunicationManager
{
    public interface IStatusDisplayer
    {
        void SetStatusBarStateText(String text);
        void SetStatusBarStateText(String[] arrText);
        void SetStatusBarActionText(String text);
        void SetStatusBarProgress(Int32 percent);
    }
}
