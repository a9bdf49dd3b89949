/*
 * Declares a busy-indicator contract whose two visibility properties are strings, while
 * SetBusyIndicatorVisible takes a bool; its overload adds a description and a cancel option, which
 * defaults to false, and CancelClicked reports the Cancel button.
 */
using System;

namespace SoldaTix.BusyIndicator
{
    public delegate void CancelCommandEventHandler(object sender, EventArgs e);

    /// <summary>
    /// A busy indicator with an optional Cancel button.
    /// </summary>
    public interface IBusyIndicator
    {
        bool IsBusy { get; }
        bool IsCancelable { get; }
        string BusyIndicatorVisible { get; set; }
        string CancelButtonVisible { get; set; }
        string Description { get; }
        void SetBusyIndicatorVisible(bool isVisible);
        void SetBusyIndicatorVisible(bool isVisible, string description, bool isCancelable = false);
        event CancelCommandEventHandler CancelClicked;
        bool CancelButtonEnabled { get; set; }
    }
}
