/*
 * Decides whether the application may run on its current licence, and whether it should update now
 * or periodically. It checks hardware ids with the server, and rejects a local-file licence whose
 * RelativeMass does not exceed the application's. It then looks for a valid local licence, runs
 * UpdateLicenceUseCase when offline without one, falls back to the cached or borrowed shared
 * licence, and as a last resort borrows one at most once per session. When online, a shared
 * licence is confirmed with the server. A licence failing its own check is still accepted for 14
 * days after the last connection break, a time recorded by VerifyConnectionUseCase along with the
 * offline flags.
 */
using Ixsato.Licence.Client.Application.Constants;
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Application.Shared;
using Ixsato.Licence.Client.Application.UseCases.BorrowSharedLicence;
using Ixsato.Licence.Client.Application.UseCases.UpdateLicence;
using Ixsato.Licence.Client.Domain.Answers;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Exceptions;
using Ixsato.Licence.Client.Domain.Models;
using Ixsato.Licence.Client.Domain.Protocol;
using Ixsato.Licence.Client.Presentation.Util;

namespace Ixsato.Licence.Client.Application.UseCases.ValidateLicence
{
    /// <summary>
    /// Answers true if either of the following conditions are true:
    /// 1. There is a valid online licence
    /// 2. There is no online licence and there is a useable local licence
    /// 3. There is no online licence and there is no useable local licence but there is a useable shared licence
    /// </summary>
    public class ValidateLicenceUseCase(LicenceSession session) :
        IUseCase<ValidateLicenceRequest, ValidateLicenceResponse>
    {
        private readonly LicenceSession _session = session;
        private PathProvider PathProvider => _session.PathProvider;

        public async Task<ValidateLicenceResponse> ExecuteAsync(ValidateLicenceRequest request)
        {
            var serverProtocol = _session.ServerProtocol;

            TokenState tokenState = _session.GetTokenState(out Token token);

            // The token's attributes are checked with the server. Only an OK status gets past the
            // two checks below.
            var validateHardwareAnswer = await _session.CheckHardwareIdAsync(token.Attributes);

            // TRIGGER UPDATE LICENCE IF RELATIVE MASS CHANGED AND ALL IS ALRIGHT
            if (validateHardwareAnswer.Status == ValidateHardwareAnswer.HardwareRegistrationStatus.OK)
            {
                // A local-file licence must outweigh the running application: RelativeMass 4
                // against an application mass of 4, or a missing mass, is rejected so that an
                // update runs at once.
                if (Domain.Models.Licence.Current?.Source == LicenceSource.LocalFile)
                {
                    var rm = Domain.Models.Licence.Current?.RelativeMass;
                    if (rm is null || rm <= AppVersionProvider.CurrentApplicationMass)
                    {
                        return new ValidateLicenceResponse
                        {
                            IsValid = false,
                            RequiresImmediateUpdate = true
                        };
                    }
                }
            }

            // Any hardware status other than OK is rejected before any licence is looked at.
            if (validateHardwareAnswer.Status != ValidateHardwareAnswer.HardwareRegistrationStatus.OK)
            {
                return new ValidateLicenceResponse
                {
                    IsValid = false,
                    RequiresImmediateUpdate = true
                };
            }

            // 1. check if there is a local licence
            Domain.Models.Licence validatedLicence = serverProtocol.GetValidLicenceFromLocalDir(token.SerialNumber, token);

            bool localLicenceSuccess = true;
            bool validSharedLicenceExists = false;
            // Offline counts only when there is no local licence; a local file lets the check
            // proceed as online.
            bool offline = validatedLicence is null && _session.IsOffline;

            // If there is no local licence and we are in offline mode:
            // Try requesting a licence - we might have lost connection shortly after the tokenstate was determined
            var updateLicenceUseCase = new UpdateLicenceUseCase(_session);
            // An update is tried unless the connection was only just lost. Success re-reads the
            // local licence, while NoLicenceInStock and every other status return invalid with a
            // message.
            if (offline && !_session.HasRecentlyLostConnection)
            {
                var updateAnswer = (await updateLicenceUseCase.ExecuteAsync(new UpdateLicenceRequest())).Answer;
                var updateStatus = updateAnswer.Status;
                switch (updateStatus)
                {
                    case UpdateLicenceAnswer.Success:
                        validatedLicence =
                            serverProtocol.GetValidLicenceFromLocalDir(token.SerialNumber, token);
                        break;
                    case UpdateLicenceAnswer.NoLicenceInStock:
                        return new ValidateLicenceResponse
                        {
                            IsValid = false,
                            RequiresImmediateUpdate = true,
                            Message = LicenseMessages.NoLicenceInStock
                        };
                    default:
                        return new ValidateLicenceResponse
                        {
                            IsValid = false,
                            RequiresImmediateUpdate = true,
                            Message = LicenseMessages.LicenceServerConnectionDidNotRespond
                        };
                }
            }

            // With a device configuration mismatch, the licence is validated with a null token and
            // the borrow sends the attributes the server transmitted.
            var localToken = token;
            if (validateHardwareAnswer.Status.HasFlag(ValidateHardwareAnswer.HardwareRegistrationStatus
                    .DEVICE_CONFIGURATION_HARDWARE_ID_MISSMATCH))
            {
                // modified device configuration with active licence
                _session.Logger.Info("Device Configuration mismatch: attributes changed.");
                localToken = null;
            }

            // No valid local licence: Licence.Current becomes the borrowed file's licence (null
            // without one), and a cached licence, if any, is taken as a shared licence that is
            // confirmed in step 3.
            if (validatedLicence is null || !validatedLicence.IsValid(_session.Logger, localToken))
            {
                // check if there is a shared licence left granted
                Domain.Models.Licence.Current = _session.GetBorrowedLicenceFile()?.Licence;
                validatedLicence = _session.GetLicenceFromCache();

                if (validatedLicence != null)
                {
                    validSharedLicenceExists = true;
                }
                else
                {
                    localLicenceSuccess = false;
                }
            }

            // 2. ask for shared licence if no local valid licence was found
            if (!offline && !localLicenceSuccess && !_session.HasUsedSharedLicenceInThisSession)
            {
                // no valid licence was stored locally and the session has not yet used a shared licence
                _session.HasUsedSharedLicenceInThisSession = true;

                // The session flag is set just before this, so a borrow is tried at most once per
                // session even when it fails.
                ProductFeatureSet sessionProduct = PathProvider.GetFeatures();

                BorrowSharedLicenceUseCase borrowLicenceUseCase = new BorrowSharedLicenceUseCase(_session);
                // The licence type falls back to the product's requested type. The attributes come
                // from the token unless a mismatch cleared it.
                var response = await borrowLicenceUseCase.ExecuteAsync(new BorrowSharedLicenceRequest()
                {
                    LicenceType = validatedLicence?.Type ?? sessionProduct.RequestedType,
                    TokenAttributes = localToken?.Attributes ?? validateHardwareAnswer.AttributesTransmitted
                });

                // Token and state are read again after the borrow; the fresh state decides below
                // whether attributes are sent.
                tokenState = _session.GetTokenState(out token);
                
                switch (response.Status)
                {
                    // Both an earlier borrow and a new one take the borrowed licence file's
                    // licence, which is checked after the switch.
                    case BorrowLicenceAnswer.SessionAlreadyHasBorrowedLicence:
                        {
                            validatedLicence = _session.GetBorrowedLicenceFile()?.Licence;
                            break;
                        }
                    case BorrowLicenceAnswer.Success:
                        {
                            validatedLicence = _session.GetBorrowedLicenceFile()?.Licence;

                            break;
                        }
                    case BorrowLicenceAnswer.NoAvailableSharedLicence:
                        {
                            // No free shared licence: the message is filled with the available and
                            // total counts. The result is invalid but asks for no immediate
                            // update.
                            string msg =
                                string.Format(LicenseMessages.NoMoreLicencesInUse, response.AvailableLicences,
                                    response.AllLicences);
                            
                            _session.Logger.Info(msg);
                            return new ValidateLicenceResponse
                            {
                                IsValid = false,
                                RequiresImmediateUpdate = false,
                                Message = msg
                            };
                        }
                    case BorrowLicenceAnswer.NotExisting:
                        {
                            return new ValidateLicenceResponse
                            {
                                IsValid = false,
                                RequiresImmediateUpdate = true,
                                Message = LicenseMessages.ModifiedLicenceFile
                            };
                        }
                    case BorrowLicenceAnswer.InsufficientLicenceType:
                        {
                            return new ValidateLicenceResponse
                            {
                                IsValid = false,
                                RequiresImmediateUpdate = true,
                                Message = LicenseMessages.NoLicenceInStock
                            };
                        }
                    // Licence mode disabled is not an error here; whatever licence was found so
                    // far goes on to the checks below.
                    case BorrowLicenceAnswer.LicenceModeDisabled:
                        {
                            break;
                        }
                    case BorrowLicenceAnswer.LicenceBorrowingWorkstationNotVerified:
                        {
                            // An unverified workstation, like any unlisted status, returns the
                            // server's message for the borrow error without an immediate update.
                            var msg = _session.ServerProtocol.GetMessage(response.Error);

                            _session.Logger.Info(msg);
                            return new ValidateLicenceResponse
                            {
                                IsValid = false,
                                RequiresImmediateUpdate = false,
                                Message = msg
                            };
                        }
                    default:
                        {
                            var msg = _session.ServerProtocol.GetMessage(response.Error);

                            _session.Logger.Info(msg);
                            return new ValidateLicenceResponse
                            {
                                IsValid = false,
                                RequiresImmediateUpdate = false,
                                Message = msg
                            };
                        }
                }
            }

            // 3. check validity of licence

            // if shared Licence - check validity after successful get
            if (validSharedLicenceExists)
            {
                ValidateLicenceAnswer validateSharedLicenceAnswer;
                // When offline, a cached shared licence is accepted without asking the server.
                if (offline)
                {
                    validateSharedLicenceAnswer = new ValidateLicenceAnswer
                    {
                        Status = ValidateLicenceAnswer.Success
                    };
                }
                else
                {
                    // A locked token sends no attributes.
                    validateSharedLicenceAnswer = await serverProtocol.ValidateSharedLicenceAsync(
                        tokenState == TokenState.Locked ? null : token.Attributes);
                }
                // Only Success goes on. A missing licence points to a modified licence file and
                // needs an immediate update, while the other refusals do not.
                switch (validateSharedLicenceAnswer.Status)
                {
                    case ValidateLicenceAnswer.Success:
                        {
                            break;
                        }
                    case ValidateLicenceAnswer.NotFound:
                    case ValidateLicenceAnswer.DoesNotExist:
                        {
                            return new ValidateLicenceResponse
                            {
                                IsValid = false,
                                RequiresImmediateUpdate = true,
                                Message = LicenseMessages.ModifiedLicenceFile
                            };
                        }
                    case ValidateLicenceAnswer.LicenceNotIssuedToWorkstation:
                        {
                            return new ValidateLicenceResponse
                            {
                                IsValid = false,
                                RequiresImmediateUpdate = false,
                                Message = LicenseMessages.LicenceNotIssuedToWorkstation
                            };
                        }
                    case ValidateLicenceAnswer.Error:
                    default:
                        {
                            return new ValidateLicenceResponse
                            {
                                IsValid = false,
                                RequiresImmediateUpdate = false,
                                Message = _session.ServerProtocol.GetMessage(validateSharedLicenceAnswer.Exception)
                            };
                        }
                }
            }

            // if local licence - check validity after get
            if (validatedLicence.IsValid(_session.Logger, localToken))
            {
                return new ValidateLicenceResponse
                {
                    IsValid = true,
                    RequiresImmediateUpdate = false,
                    RequiresPeriodicUpdate = false
                };
            }

            // Midnight today, local time; it marks the day boundaries for the periodic update
            // check below.
            DateTime beginningOfThisDay = DateTime.Now.Date;
            DateTime twoWeeksAfterBreakupDate = _session.LastConnectionBreakDateTime.AddDays(14);

            // Grace period: a licence failing its check stays usable until 14 days after the last
            // connection break. A break on the 1st at 10:00 ends it after 10:00 on the 15th. A
            // break time of DateTime.MinValue always returns here.
            if (DateTime.Now > twoWeeksAfterBreakupDate)
            {
                return new ValidateLicenceResponse
                {
                    IsValid = false,
                    RequiresImmediateUpdate = true,
                    RequiresPeriodicUpdate = false
                };
            }

            // A periodic update is wanted only for a dynamic licence when a connection break and a
            // dynamic update were both recorded, the break is at least 30 minutes old and before
            // 20:00 yesterday, and the last dynamic update was before today. Example: break
            // yesterday 18:00, last dynamic update yesterday, now 09:00 gives true.
            return new ValidateLicenceResponse
            {
                IsValid = true,
                RequiresImmediateUpdate = false,
                RequiresPeriodicUpdate = validatedLicence.IsDynamic &&
                                         _session.LastConnectionBreakDateTime != DateTime.MinValue &&
                                           // if the distance to the last connection break is more than half an hour
                                           (DateTime.Now - _session.LastConnectionBreakDateTime).Duration() >=
                                            TimeSpan.FromMinutes(30) &&
                                         _session.LastDynamicLicenceUpdate != DateTime.MinValue &&
                                            // and we have not yet updated today
                                         _session.LastDynamicLicenceUpdate.LocalDateTime.CompareTo(beginningOfThisDay) ==
                                            -1 &&
                                         _session.LastConnectionBreakDateTime.CompareTo(
                                             beginningOfThisDay.AddHours(-4)) == -1
            };
        }
    }
}
