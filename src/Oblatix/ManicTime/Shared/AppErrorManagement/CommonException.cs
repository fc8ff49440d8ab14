namespace Oblatix.ManicTime.Shared.AppErrorManagement;

public class CommonException : Exception
{
    public CommonException(CommonExceptionCode code)
        : this(code, code.ToString(), null, null, false, null)
    {
    }

    public CommonException(CommonExceptionCode code, Exception innerException)
        : this(code, code.ToString(), null, innerException, false, null)
    {
    }

    /// <summary>
    /// Details, the handled flag and data are given for the error's report; only the code, the
    /// message and the inner exception are kept.
    /// </summary>
    public CommonException(CommonExceptionCode code, string message, string? details, Exception? innerException, bool isHandled, object? data)
        : base(message, innerException)
    {
        Code = code;
    }

    public CommonExceptionCode Code { get; }
}
