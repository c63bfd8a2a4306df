/*
 * Decides at startup whether the application may run under the stored license. CheckRegVersion
 * accepts the license outright when licensing is not configured or the serial is already
 * activated, and otherwise refreshes the registration through CheckUpdateReg. When no serial is
 * stored it shows TrialForm, where the user enters a serial or spends one trial use. Every license
 * change is written through SaveLicense.
 */
using System;
using System.Net;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Brirera.Desktop.Forms;
using Brirera.Desktop.Utilities;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Enums;
using QuabeRa.Core.Singletons;

namespace Brirera.Desktop.Builder {
    public class Checkup {
        /// <summary>
        /// Set by CheckRegVersion, and read and changed by every helper, so CheckRegVersion must
        /// run first.
        /// </summary>
        private LicenseObject license;

        public bool CheckRegVersion() {
            license = LicenseSingleton.Instance.License;

            // When there is no license URL and no activation serial, licensing is off and the
            // check passes.
            if (string.IsNullOrEmpty(license.LicenseUrl) && string.IsNullOrEmpty(license.ActivationSerial)) {
                return true;
            }

            if (!string.IsNullOrEmpty(license.SerialNumber)) {
                if (license.ActivationSerial == license.SerialNumber) {
                    return true;
                }
            }

            // Runs before the trial branch, so attempts are counted even when the dialog follows.
            // Its result is returned only when a serial is stored.
            bool registrationChecked = CheckUpdateReg();

            if (string.IsNullOrEmpty(license.SerialNumber) || license.SerialNumber == "Empty") {
                var trialForm = new TrialForm();
                trialForm.TrialHtml = license.TrialHTML;
                // With no trial days left, the trial button is hidden, so the only way through is
                // to enter a serial.
                if (license.TrialPeriodDays == 0) {
                    trialForm.TrialButtonVisible = false;
                }
                DialogResult result = trialForm.ShowDialog();
                // OK carries an entered serial and Yes spends a trial use. Any other result
                // refuses to run.
                switch (result) {
                    case DialogResult.OK:
                        if (string.IsNullOrEmpty(trialForm.Serial)) {
                            return false;
                        }
                        // A serial equal to the activation serial is accepted without going
                        // online.
                        if (trialForm.Serial == license.ActivationSerial) {
                            license.SerialNumber = trialForm.Serial;
                            license.LastLicenseDate = DateTime.Now;
                            SaveLicense();
                            return true;
                        }
                        // Any other serial must be confirmed online. Without web access, control
                        // leaves the switch and reaches the connection error below.
                        if (CheckWebAccess()) {
                            if (LicenseSingleton.Instance.CheckLicense(trialForm.Serial)) {
                                license.SerialNumber = trialForm.Serial;
                                license.LastLicenseDate = DateTime.Now;
                                SaveLicense();
                                XtraMessageBox.Show("Software registered successfully.", "Registration",
                                                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            else {
                                XtraMessageBox.Show("Serial could not be verified.  Please contact support",
                                                    "License Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }

                            return true;
                        }
                        break;
                    case DialogResult.Yes:
                        // For example, 5 stored uses become 4, which is saved and reported as 4
                        // uses left.
                        license.TrialPeriodDays -= 1;
                        SaveLicense();
                        XtraMessageBox.Show(string.Format("You have {0} uses left in your trial",
                                                          license.TrialPeriodDays.ToString()));
                        return true;
                    default:
                        return false;
                }

                XtraMessageBox.Show("Internet Connection was not detected.  Please connect to the internet and try again.",
                                    "Internet Connection Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }

            return registrationChecked;
        }

        private bool CheckUpdateReg() {
            if (CheckWebAccess()) {
                UpdateRegistration();
            }
            else {
                // Offline starts are limited to ten in a row: Attempts 0 to 9 pass and increase
                // the count, and at 10 the start is refused. A successful online refresh resets
                // the count to 0.
                if (license.Attempts >= 10) {
                    XtraMessageBox.Show("License could not be verified.  Please connect to the internet and try again.",
                                        "License Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                license.Attempts += 1;
                SaveLicense();
            }
            return true;
        }

        private void UpdateRegistration() {
            try {
                // A stored serial that CheckLicense rejects is cleared, so this same
                // CheckRegVersion call then shows the trial dialog.
                if (!string.IsNullOrEmpty(license.SerialNumber) && !LicenseSingleton.Instance.CheckLicense(license.SerialNumber)) {
                    license.SerialNumber = string.Empty;
                }
                license.LastLicenseDate = DateTime.Now;
                license.Attempts = 0;
                SaveLicense();
            }
            catch (Exception) {
                // A failed refresh counts as one offline attempt and is committed straight away.
                license.Attempts += 1;
                license.Save();
                license.Session.CommitTransaction();
            }
        }

        private void SaveLicense() {
            if (!ApplicationUtility.TestModeCheck()) {
                license.Save();
                license.Session.CommitTransaction();
            }
        }

        /// <summary>
        /// Returns true if one HTTP request to a fixed public address gets any response. Any
        /// exception, including a timeout or an error status, counts as no access.
        /// </summary>
        public static bool CheckWebAccess() {
            var request = WebRequest.Create(new Uri("http://google.com"));
            try {
                request.GetResponse().Close();
                return true;
            }
            catch (Exception) {
                return false;
            }
        }
    }
}
