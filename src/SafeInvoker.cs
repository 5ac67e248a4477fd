/*
 * Runs a release callback on one argument and turns any exception into an ErrorInfo: a
 * TinmanException yields its own Info, any other exception is wrapped with the label, and success
 * returns null.
 */
using System;

[ApiId("41F539AB-DCB5-46BD-8149-0924DA1B71E5")]
internal static class SafeInvoker<T0> {
    public static ErrorInfo InvokeSafely([Skip] string errorLabel, [Skip] ReleaseAction<T0> callback, [Skip] T0 reference = default(T0)) {
        return InvokeCore(errorLabel, callback, reference);
    }
    [Skip]
    private static ErrorInfo InvokeCore(string errorLabel, ReleaseAction<T0> callback, T0 reference) {
        try {
            callback(reference);
            return null;
        } catch (TinmanException exception) {
            return exception.Info;
        }
        catch (Exception exception) {
            return ErrorInfo.FromException(errorLabel, exception);
        }
    }
}
