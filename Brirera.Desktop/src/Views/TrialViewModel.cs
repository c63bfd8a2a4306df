/*
 * Shows a trial dialog configured from the current license and exposes the serial entered in it.
 * One form instance is created per view model and reused by every call.
 */
using Brirera.Desktop.Forms;
using Brirera.Desktop.Interfaces;
using QuabeRa.Core.Singletons;
using QuabeRa.Core.BusinessObjects;
using System.Windows.Forms;

namespace Brirera.Desktop.Views
{
    public class TrialViewModel : ITrial
    {
        private TrialForm trial = new TrialForm();

        public DialogResult ShowTrial()
        {
            LicenseObject license = LicenseSingleton.Instance.License;
            if(license.TrialPeriodDays == 0)
            {
                // The form is reused and the flag is never set back to true, so once hidden the
                // trial button stays hidden for this instance.
                trial.TrialButtonVisible = false;         
            }
            // An empty or null TrialHTML leaves the form's existing HTML unchanged.
            if(!string.IsNullOrEmpty(license.TrialHTML))
            {
                trial.TrialHtml = license.TrialHTML;
            }
            return trial.ShowDialog();
        }

        public string Serial
        {
            // Reads the serial from the form, so its value is meaningful only after ShowTrial
            // returns.
            get { return trial.Serial; }
        }
        
    }
}
