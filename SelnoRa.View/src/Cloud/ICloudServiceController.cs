/*
 * Declares what a cloud service form calls on its controller: start, user response, error display,
 * cancel, step count and title.
 */
using System.Windows.Forms;

namespace SelnoRa.View.Cloud
{
    public interface ICloudServiceController
    {
        void Start(CloudServiceForm form);
        void ReportResponse(bool response);
        void ShowDialogError(string error);
        void ClearDialogError();
        void OnCancel();
        int NumSteps { get; }
        string Title { get; }
    }
}
