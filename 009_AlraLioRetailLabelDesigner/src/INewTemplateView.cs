/*
 * Declares the dialog surface the adapter drives. The four Subscribe methods register no-argument
 * listeners for user actions, the Fill and Set methods push display state in, and the Get methods
 * pull the user's current choice and orientation out.
 */
namespace AlraLio.Retail.LabelDesigner
{
    /// <summary>
    /// The New Template dialog as the adapter sees it.
    /// </summary>
    public interface INewTemplateView
    {
        void SubscribeAccept(EventDelegate listener);
        void SubscribeCancel(EventDelegate listener);
        void SubscribeOrientationChanged(EventDelegate listener);
        void SubscribeSelectedIndexChanged(EventDelegate listener);
        void StartDialog();
        void Close();
        string GetSelectedLabel();
        void FillSizeList(string[] list);
        void SetCurrentEnglishSize(string size);
        void SetCurrentMetricSize(string size);
        void SetAcceptEnabled(bool enabled);
        Dymo.Orientation GetOrientation();
    }
}
