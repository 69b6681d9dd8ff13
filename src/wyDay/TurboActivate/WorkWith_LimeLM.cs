/*
 * Exception types for activation and trial failures. Each subclass takes no arguments and fixes
 * its own message, so callers tell the cases apart by type, and catching TurboActivateException
 * catches all five.
 */
using System;

namespace wyDay.TurboActivate
{
    public class AccountCanceledException : TurboActivateException
    {
        public AccountCanceledException()
            : base("Can't activate because the LimeLM account is cancelled.")
        {

        }
    }

    public class PkeyRevokedException : TurboActivateException
    {
        public PkeyRevokedException()
            : base("The product key has been revoked.")
        {

        }
    }

    public class NotActivatedException : TurboActivateException
    {
        public NotActivatedException()
            : base("The product needs to be activated.")
        {

        }
    }

    public class TrialExtUsedException : TurboActivateException
    {
        public TrialExtUsedException()
            : base("The trial extension has already been used.")
        {

        }
    }

    public class TrialExtExpiredException : TurboActivateException
    {
        public TrialExtExpiredException()
            : base("The trial extension has expired.")
        {

        }
    }

    /// <summary>
    /// Only this base type takes a message, which it passes straight to Exception.
    /// </summary>
    public class TurboActivateException : Exception
    {
        public TurboActivateException(string message)
            : base(message)
        {

        }
    }
}
