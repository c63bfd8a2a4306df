/*
 * Contract for a trial prompt that returns a dialog result and the entered serial.
 */
using System.Windows.Forms;

namespace Brirera.Desktop.Interfaces {
    public interface ITrial {
        DialogResult ShowTrial();
        string Serial { get; }
    }
}
