/*
 * License kinds numbered from 1, so default 0 matches no member.
 */
namespace App.Views {
    internal enum LicenseType {
        Evaluation = 1,
        Personal = 2,
        Professional = 3,
    }
}
