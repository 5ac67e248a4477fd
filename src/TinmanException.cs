/*
 * Base exception that carries a component, a message and an optional ErrorInfo cause, and converts
 * itself to ErrorInfo for display. The static Report methods pass a component and a message to a
 * process-wide handler installed with SetHandler. When no handler is set, they throw a
 * BadStateException instead. TinmanModule.ShutdownAll clears the handler, so reports made after
 * shutdown throw.
 */
using System;
using System.Runtime.InteropServices;
using Marshal = System.Runtime.InteropServices.Marshal;

[ApiId("2D01F4FA-418E-4ED1-A84A-8B796C3BD2E4")]
internal class TinmanException : System.Exception
{
    [Allocated]
    private static ErrorHandler handler;
    private readonly ErrorInfo cause;
    private readonly string message;
    private readonly string component;

    public ErrorInfo Info
    {
        get
        {
            string stackTrace;
            // Subclasses override ShowStack to leave the stack trace out of Info.
            if (this.ShowStack) {
                stackTrace = this.StackTrace;
            }
            else {
                stackTrace = null;
            }

            return new ErrorInfo(this.component, this.message, stackTrace, this.cause == null ? null : ArrayUtil2<ErrorInfo>.Of(this.cause));
        }
    }

    public sealed override string Message
    {
        get
        {
            if (this.cause != null) {
                // With a cause, the result joins both messages as 'own message / cause message'.
                return TextBuilder.CreateEncoder("# / #").With(this.message, default(TextEscaper)).Format(this.cause.Message, default(TextEscaper));
            }

            return this.message;
        }
    }

    [Factory]
    public static TinmanException Create(string component, string message = null, ErrorInfo cause = null)
    {
        // A null message is replaced by a generic text. The cause is kept as given and may be
        // null.
        if (message == null) {
            return new TinmanException(component, "An unexpected error has occurred.", cause);
        }

        return new TinmanException(component, message, cause);
    }

    public static int GetLastError()
    {
        return Marshal.GetLastWin32Error();
    }

    public static void Report(string component, string message = null)
    {
        ErrorHandler current;
        // The handler is read once into a local so that the check and the call use the same
        // instance even if SetHandler runs in between.
        if ((current = handler) != null) {
            current.Invoke(component, message);
            return;
        }

        ThrowBadState(component, message);
        return;
    }

    public static void ReportImpossible(string component, TinmanException exception)
    {
        // Writes the exception's ErrorInfo after the fixed 'Should never have happened' prefix.
        Report(component, TextBuilder.CreateParser("Should never have happened:\n#").Format(exception.Info));
    }

    public static void ReportUnknownItem(string component, string type, string item)
    {
        Report(component, TextBuilder.CreateEncoder("Enumeration item is unknown: '(#) #'").With(type, default(TextEscaper)).Format(item, default(TextEscaper)));
    }

    public static void ReportUnknownItem(string component, string type, int item)
    {
        Report(component, TextBuilder.CreateEncoder("Enumeration item is unknown: '(#) #'").With(type, default(TextEscaper)).Format(item, NumberStyle.Default));
    }

    public static void SetHandler(ErrorHandler newHandler)
    {
        handler = newHandler;
    }

    public sealed override string ToString()
    {
        return this.Info.ToString();
    }

    protected virtual bool ShowStack
    {
        get
        {
            return true;
        }
    }

    protected TinmanException(string component, string message, ErrorInfo cause = null)
    {
        this.component = component;
        this.message = message;
        this.cause = cause;
    }

    private static void ThrowBadState([Skip] string component, [Skip] string message)
    {
        throw BadStateException.CreateBadState(component, message);
    }

    [Factory]
    public static TinmanException FromNative(string component, System.Exception exception)
    {
        // Wraps an exception from native code. Its inner chain becomes the cause tree through
        // ErrorInfo.FromException, and a null exception gives no cause.
        return new TinmanException(component, "Native code has failed by throwing an exception.", exception == null ? null : ErrorInfo.FromException(component, exception));
    }
}
