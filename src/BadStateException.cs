using System.Runtime.CompilerServices;
using System.Security;

[Figure]
sealed class BadStateException : TinmanException {
    [Factory]
    public static BadStateException CreateBadState(string f, string s=null) {
        if (s==null)
            return new BadStateException(f, "Bad state");
        return new BadStateException(f, TextBuilder.CreateParser("Bad state: #").LastArg(s, null));
    }

    BadStateException(string f, string x) : base(f, x, null){
    }
}
