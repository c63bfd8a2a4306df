/*
 * Runs the licence check that the start calls, Checkup.CheckRegVersion, against the example's
 * licence object from LicenseSingleton. SetUp turns that object, in memory, into an unregistered
 * licence with a licence address, a random activation serial and three trial days. When the check
 * opens the trial window, a timer tick in CheckPressing records what the window shows, types a
 * serial and presses the chosen button. Message boxes take their answers from the
 * XtraMessageBox.Answers queue, so the count left in the queue shows how many boxes appeared.
 * TearDown clears the licence fields and the queue, so no test leaks into the next.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Brirera.Desktop.Builder;
using Brirera.Desktop.Forms;
using DevExpress.XtraEditors;
using NUnit.Framework;
using QuabeRa.Core.BusinessObjects;
using QuabeRa.Core.Singletons;

namespace Brirera.Tests
{
    /// <summary>
    /// The licence check as the start calls it, on the example's licence made unregistered (in memory:
    /// test mode saves nothing). No test knows or types the activation serial.
    /// </summary>
    public class LicenceTests
    {
        /// <summary>
        /// The licence object held by the singleton, so changes made here are the ones the check
        /// reads.
        /// </summary>
        private LicenseObject license;
        /// <summary>
        /// Set by the tick in CheckPressing. The next two flags mean something only when the trial
        /// window was shown.
        /// </summary>
        private bool trialShown;
        private bool trialButtonVisible;
        /// <summary>
        /// True when the serial box's right edge lies within its parent's client width.
        /// </summary>
        private bool serialInside;

        [SetUp]
        public void Unregistered()
        {
            ExampleSoftware.Start();
            license = LicenseSingleton.Instance.License;
            license.LicenseUrl = "http://localhost/licence";
            // A random serial, so no test depends on the real activation serial.
            license.ActivationSerial = Guid.NewGuid().ToString();
            // Three days, so the trial test can expect two after one use.
            license.TrialPeriodDays = 3;
            trialShown = false;
        }

        [TearDown]
        public void BackToExample()
        {
            // The chained assignment sets all three fields to null.
            license.LicenseUrl = license.ActivationSerial = license.SerialNumber = null;
            license.TrialPeriodDays = license.Attempts = 0;
            // Answers left unused would otherwise answer the next test's message boxes.
            XtraMessageBox.Answers.Clear();
        }

        [Test]
        public void WithoutLicenceUrlOrActivationSerialTheSoftwareStarts()
        {
            // With neither value present, the check passes without opening the trial window, so
            // the button name is never used.
            license.LicenseUrl = license.ActivationSerial = null;
            Assert.That(CheckPressing("registerButton"), Is.True);
            Assert.That(trialShown, Is.False);
        }

        [Test]
        public void UseTrialCountsOneUseDownAndStartsWithoutSaving()
        {
            // One OK answer for the trial message. An empty queue afterwards proves that exactly
            // one box appeared.
            XtraMessageBox.Answers.Enqueue(DialogResult.OK);
            Assert.That(CheckPressing("trialButton"), Is.True);
            Assert.That(trialShown && trialButtonVisible && serialInside, Is.True);
            // One use takes the trial days from 3 to 2.
            Assert.That(license.TrialPeriodDays, Is.EqualTo(2));
            Assert.That(XtraMessageBox.Answers, Is.Empty);
            // The data file still holds 0 trial days, so the in-memory change was not saved.
            Assert.That(ExampleSoftware.Sql(ExampleSoftware.Start().DataLocation, "SELECT TrialPeriodDays FROM LicenseObject"), Is.EqualTo(0));
        }

        /// <summary>
        /// An empty serial leaves the one answer unused (1 left), so no message box appears for it.
        /// An unknown serial uses the answer (0 left).
        /// </summary>
        [TestCase("", 1)]
        [TestCase("UNKNOWN-0000", 0)]
        public void EmptyOrUnknownSerialDoesNotStart(string serial, int answersLeft)
        {
            XtraMessageBox.Answers.Enqueue(DialogResult.OK);
            Assert.That(CheckPressing("registerButton", serial), Is.False);
            Assert.That(XtraMessageBox.Answers.Count, Is.EqualTo(answersLeft));
            Assert.That(license.SerialNumber, Is.Null);
        }

        [Test]
        public void ZeroTrialDaysHidesTheTrialButtonAndCancelEnds()
        {
            // With no trial days left, the trial window still opens, but its trial button is
            // hidden, and Cancel makes the check return false.
            license.TrialPeriodDays = 0;
            Assert.That(CheckPressing("cancelButton"), Is.False);
            Assert.That(trialShown, Is.True);
            Assert.That(trialButtonVisible, Is.False);
        }

        [Test]
        public void StoredActivationSerialStartsWithoutCountingAnAttempt()
        {
            // A stored serial equal to the activation serial passes without opening the trial
            // window.
            license.SerialNumber = license.ActivationSerial;
            Assert.That(CheckPressing("registerButton"), Is.True);
            Assert.That(trialShown, Is.False);
            Assert.That(license.Attempts, Is.EqualTo(0));
        }

        [Test]
        public void OtherStoredSerialStartsOfflineUntilTenAttempts()
        {
            // A stored serial that differs from the activation serial still starts, as an offline
            // start.
            license.SerialNumber = "FROM-SERVER";
            Assert.That(CheckPressing("registerButton"), Is.True);
            // One attempt per offline start, and at the limit one message.
            Assert.That(license.Attempts, Is.EqualTo(1));
            // At 10 attempts the check fails. Of the two queued answers one is used, so exactly
            // one message appears and the trial window does not open.
            license.Attempts = 10;
            XtraMessageBox.Answers.Enqueue(DialogResult.OK);
            XtraMessageBox.Answers.Enqueue(DialogResult.OK);
            Assert.That(CheckPressing("registerButton"), Is.False);
            Assert.That(XtraMessageBox.Answers.Count, Is.EqualTo(1));
            Assert.That(trialShown, Is.False);
        }

        /// <summary>
        /// Runs the check; when the trial window shows, types the serial and presses the button.
        /// </summary>
        private bool CheckPressing(string button, string serial = "")
        {
            // Polls every 50 ms on the UI thread while CheckRegVersion is running, and acts on the
            // trial window once it shows.
            var timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                Form trial = Application.OpenForms.OfType<TrialForm>().FirstOrDefault();
                if (trial != null)
                {
                    // Stopped before acting, so the same window is not handled twice.
                    timer.Stop();
                    trialShown = true;
                    // Find with true also searches nested containers.
                    trialButtonVisible = trial.Controls.Find("trialButton", true)[0].Visible;
                    Control serialText = trial.Controls.Find("serialText", true)[0];
                    serialInside = serialText.Right <= serialText.Parent.ClientSize.Width;
                    serialText.Text = serial;
                    ((Button)trial.Controls.Find(button, true)[0]).PerformClick();
                }
            };
            timer.Start();
            try
            {
                return new Checkup().CheckRegVersion();
            }
            finally
            {
                // The timer is disposed even when no trial window appeared or the check threw, so
                // it cannot act on a later test's window.
                timer.Dispose();
            }
        }
    }
}
