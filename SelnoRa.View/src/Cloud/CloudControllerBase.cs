using System;
using System.Collections.Generic;
using SelnoRa.Model;

namespace SelnoRa.View.Cloud
{
    /// <summary>
    /// Base of the cloud controllers: holds the dialog, the service and the ids of this
    /// controller's own requests, whose completions it hands to ReportRequestComplete.
    /// </summary>
    public abstract class CloudControllerBase
    {
        private CloudServiceForm _form;
        private readonly List<int> _reqs = new List<int>();

        protected CloudControllerBase(int numSteps, string title)
        {
            NumSteps = numSteps;
            Title = title;
        }

        public int NumSteps { get; private set; }
        public string Title { get; private set; }

        protected CloudServiceForm Form { get { return _form; } }
        protected WebCloudService Wcs { get { return WebCloudService.Instance(); } }
        protected List<int> Reqs { get { return _reqs; } }

        public virtual void Start(CloudServiceForm form)
        {
            if (_form == null)
            {
                Wcs.RequestCompleteEvent += HandleRequestComplete;
                form.FormClosed += (s, e) => Wcs.RequestCompleteEvent -= HandleRequestComplete;
            }
            _form = form;
        }

        /// <summary>
        /// Shows the sign-in page when no session exists; true once signed in.
        /// </summary>
        protected bool LoginIfNeeded()
        {
            if (!WebServer.LoggedIn)
            {
                using (CloudWebForm login = new CloudWebForm(CloudWebForm.Mode.Login))
                {
                    login.ShowDialog(_form);
                }
            }
            return WebServer.LoggedIn;
        }

        private void HandleRequestComplete(WebCloudConnection wcc, object context)
        {
            // The id is removed first, so a handler sees Reqs.Count == 0 after the last reply.
            if (!_reqs.Remove(wcc.Id)) return;
            if (wcc.StatusCode != System.Net.HttpStatusCode.OK)
            {
                _form.ShowError(wcc.Description + " failed", wcc.StatusDescription);
                return;
            }
            ReportRequestComplete(wcc, context);
        }

        protected virtual void ReportRequestComplete(WebCloudConnection wcc, object context)
        {
        }

        public virtual void OnCancel()
        {
            foreach (int id in _reqs) Wcs.Cancel(id);
            _reqs.Clear();
        }

        public virtual void ShowDialogError(string error)
        {
            _form.ShowDialogError(error);
        }

        public virtual void ClearDialogError()
        {
            _form.ClearDialogError();
        }
    }
}
