namespace AlraLio.Retail.LabelDesigner
{
    /// <summary>
    /// A notification with no arguments, sent between the dialog's view, adapter and models.
    /// </summary>
    public delegate void EventDelegate();
}
