namespace Oblatix.ManicTime.Shared.AppErrorManagement;

public static class Guard
{
    /// <summary>
    /// Throws a TException with the message when the condition does not hold.
    /// </summary>
    public static void Requires<TException>(bool condition, string message) where TException : Exception
    {
        if (!condition)
            throw (TException)Activator.CreateInstance(typeof(TException), message)!;
    }
}
