/*
 * Creates bad-state exceptions for a named component through a factory: a fixed message when
 * detail is null, otherwise a message built from a template plus the detail.
 */
using System.Runtime.CompilerServices;
using System.Security;

[Figure]
sealed class BadStateException : TinmanException {
    [Factory]
    public static BadStateException CreateBadState(string component, string detail=null) {
        if (detail==null)
            return new BadStateException(component, "Bad state");
        return new BadStateException(component, TextBuilder.CreateParser("Bad state: #").LastArg(detail, null));
    }

    BadStateException(string component, string message) : base(component, message, null){
    }
}
