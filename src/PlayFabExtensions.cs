/*
 * Translates PlayFab errors into the app's account outcomes and errors. ToAccountOutcome does the
 * mapping for a PlayFab error; ToAccountError and ToLogMessage both call it and pair the outcome
 * with the error's generated report, one as an AccountError and the other as a logged error line.
 */
using PlayFab;

namespace LoG
{
    public static class PlayfabExtensions
    {
        /// <summary>
        /// The message is the full generated report, not only the short error text.
        /// </summary>
        public static AccountError ToAccountError(this PlayFabError error)
        {
            return new AccountError
            {
                Outcome = error.ToAccountOutcome(),
                ErrorMessage = error.GenerateErrorReport()
            };
        }

        public static AccountError ToAccountError(this AccountOutcome outcome, string errorMessage = null)
        {
            // Success yields null, so a non-null AccountError always means failure; for example,
            // AccountOutcome.Success.ToAccountError("x") returns null and the message is dropped.
            if (outcome != AccountOutcome.Success)
            {
                return new AccountError
                {
                    Outcome = outcome,
                    ErrorMessage = errorMessage
                };
            }

            return null;
        }

        /// <summary>
        /// Writes the error's report to the log as an error and returns its outcome.
        /// </summary>
        public static AccountOutcome ToLogMessage(this PlayFabError error, Log log)
        {
            log.Error(error.GenerateErrorReport());
            return error.ToAccountOutcome();
        }

        public static AccountOutcome ToAccountOutcome(this PlayFabError error)
        {
            // Each listed code maps to one outcome; ConcurrentEditError is reported as
            // PlayFabUnavailable rather than as its own outcome.
            switch (error.Error)
            {
                case PlayFabErrorCode.AccountNotFound:
                    return AccountOutcome.AccountNotFound;

                case PlayFabErrorCode.AccountAlreadyLinked:
                    return AccountOutcome.AccountAlreadyLinked;

                case PlayFabErrorCode.InvalidEmailOrPassword:
                    return AccountOutcome.InvalidEmailOrPassword;

                case PlayFabErrorCode.InvalidPassword:
                    return AccountOutcome.InvalidPassword;

                case PlayFabErrorCode.InvalidEmailAddress:
                    return AccountOutcome.InvalidEmailAddress;

                case PlayFabErrorCode.EmailAddressNotAvailable:
                    return AccountOutcome.EmailAddressNotAvailable;

                case PlayFabErrorCode.AccountBanned:
                    return AccountOutcome.PlayFabBanned;

                case PlayFabErrorCode.ConcurrentEditError:
                    return AccountOutcome.PlayFabUnavailable;

                case PlayFabErrorCode.InvalidSteamTicket:
                    return AccountOutcome.PlayFabSteamTicketInvalid;

                case PlayFabErrorCode.SteamNotInstalled:
                    return AccountOutcome.PlayFabSteamUnavailable;

                case PlayFabErrorCode.UnknownError:
                    return AccountOutcome.PlayFabUnknownError;

                default:
                    // For unlisted codes the outcome comes from the field names in ErrorDetails,
                    // with Email checked before Password: keys Email and Password give
                    // InvalidEmailAddress, and Password alone gives InvalidPassword.
                    if (error.ErrorDetails != null)
                    {
                        if (error.ErrorDetails.ContainsKey("Email"))
                        {
                            return AccountOutcome.InvalidEmailAddress;
                        }

                        if (error.ErrorDetails.ContainsKey("Password"))
                        {
                            return AccountOutcome.InvalidPassword;
                        }
                    }

                    // Null details, or details with neither key, fall back to the generic Failure
                    // outcome.
                    return AccountOutcome.Failure;
            }
        }
    }
}
