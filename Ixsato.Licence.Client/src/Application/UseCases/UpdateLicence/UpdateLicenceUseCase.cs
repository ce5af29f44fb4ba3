/*
 * Brings this workstation's licence up to date through a fixed sequence of fallbacks, any of which
 * can return early. It first checks the token's hardware ids with the server, in some cases
 * retrying with empty attributes. It then tries to upgrade from a better local licence file of the
 * same kind (order or non-order). Next it borrows a shared licence when hardware ids are enabled,
 * or handles local and order licences when they are disabled. Last it asks the cloud entitlement
 * service for orders and licences. Results travel back as an UpdateLicenceAnswer status inside
 * UpdateLicenceResponse, and any exception after the hardware check is logged and turned into a
 * NoLicenceInStock answer.
 */
using Ixsato.Licence.Client.Presentation.Util;
using Ixsato.Licence.Client.Application.Constants;
using Ixsato.Licence.Client.Application.Contracts;
using Ixsato.Licence.Client.Application.Shared;
using Ixsato.Licence.Client.Application.UseCases.BorrowSharedLicence;
using Ixsato.Licence.Client.Domain.Answers;
using Ixsato.Licence.Client.Domain.Enums;
using Ixsato.Licence.Client.Domain.Exceptions;
using Ixsato.Licence.Client.Domain.Models;
using Ixsato.Licence.Client.Domain.Protocol;
using Newtonsoft.Json;

namespace Ixsato.Licence.Client.Application.UseCases.UpdateLicence
{
    /// <summary>
    /// Holds no state of its own apart from the shared session, from which it reads paths, token,
    /// cache and licence files.
    /// </summary>
    public class UpdateLicenceUseCase(LicenceSession session) : IUseCase<UpdateLicenceRequest, UpdateLicenceResponse>
    {
        private readonly LicenceSession _session = session;
        private PathProvider PathProvider => _session.PathProvider;

        public async Task<UpdateLicenceResponse> ExecuteAsync(UpdateLicenceRequest request)
        {
            // The product's feature set and requested licence type are used in four places:
            // choosing a local file, typing a borrow, filtering entitlement orders and licences,
            // and deciding whether a cloud licence is saved.
            var productFeatureset = PathProvider.GetFeatures();

            // Only on Windows; the returned licence is discarded, and only the call's effect on
            // the session is wanted.
            if (OperatingSystem.IsWindows())
            {
                // ADD LICENCE FILE TO CACHE
                _ = _session.GetLicenceFromCache();
            }

            TokenState tokenState = _session.GetTokenState(out Token token, true); // this call disables hardware ids if needed

            // Set only by a successful hardware check. A licence built in the cloud step is saved
            // only when this is true.
            bool hasRegisteredHardware = false;

            // First check with the token's own attributes. The switch below continues with or
            // without registered hardware, or returns Failure.
            ValidateHardwareAnswer validateHardwareAnswer = await _session.CheckHardwareIdAsync(token.Attributes);
            switch (validateHardwareAnswer.Status)
                {
                    case ValidateHardwareAnswer.HardwareRegistrationStatus.OK:
                        {
                            hasRegisteredHardware = true;
                            break;
                        }
                    // A protocol verification failure on either side ends the update at once with
                    // Failure, after the computer key has been validated with the server.
                    case ValidateHardwareAnswer.HardwareRegistrationStatus.SERVER_PROTOCOL_VERIFICATION_FAILED:
                    case ValidateHardwareAnswer.HardwareRegistrationStatus.CLIENT_PROTOCOL_VERIFICATION_FAILED:
                        {
                            _session.Logger.Info(LicenseMessages.LicenceServerConnectionDidNotRespond);

                            var validateKeyAnswer = await _session.ServerProtocol.ValidateComputerKeyAsync();

                            return new UpdateLicenceResponse(new UpdateLicenceAnswer()
                            {
                                Status = UpdateLicenceAnswer.Failure
                            });
                        }
                    // Any other status: the check is retried with empty attributes built by the
                    // session.
                    default:
                        {
                            var emptyAttributes = _session.BuildEmptyAttributes();

                            validateHardwareAnswer = await _session.CheckHardwareIdAsync(emptyAttributes);

                            // On success the transmitted attributes are copied into the token, its
                            // hardware ids are re-enabled and the token is stored back. That sends
                            // the update down the borrow path at the IsHardwareIdsDisabled check
                            // below.
                            if (validateHardwareAnswer.Status == ValidateHardwareAnswer.HardwareRegistrationStatus.OK)
                            {
                                hasRegisteredHardware = true;

                                // update attributes in token
                                token.Attributes.CopyAttributes(validateHardwareAnswer.AttributesTransmitted);

                                token.IsHardwareIdsDisabled = false;
                                _session.SetToken(token);
                                break;
                            }

                            // A non-null set of unresolved missing ids is treated as a changed
                            // device configuration: it is logged and the update goes on without
                            // registered hardware. Only when it is null does the update fail.
                            if (token.GetUnresolvedMissingHardwareIds(validateHardwareAnswer.Attributes) != null)
                            {
                                _session.Logger.Info(LicenseMessages.DeviceConfigurationHardwareIdMisssmatch);
                                break;
                            }

                            _session.Logger.Info(LicenseMessages.HardwareIdRegistrationFailed);

                            return new UpdateLicenceResponse(new UpdateLicenceAnswer()
                            {
                                Status = UpdateLicenceAnswer.Failure
                            });
                        }
                }

            // Stays null unless a local upgrade or a borrow asks the server, or a cloud save
            // succeeds. The check near the end returns it only when its status is Success.
            UpdateLicenceAnswer? updateLicenceAnswer = null;

                //try to update as an electronic licence
            try
                {
                    // The licence now valid for the token's serial number, and the most suitable
                    // local licence file for the requested type; either can be null.
                    var existingLicence = _session.ServerProtocol.GetValidLicenceFromLocalDir(token.SerialNumber, token);
                    var availableLicence = _session.ServerProtocol.GetMostSuitableAvailableLicenceFile(productFeatureset.RequestedType, token.SerialNumber, token);

                    if (existingLicence != null)
                    {

                        // Keeps the candidate to the same kind as the existing licence: order
                        // licences are replaced only by order licences, and plain ones only by
                        // plain ones. A mismatch drops the candidate, which skips the upgrade
                        // below.
                        if (existingLicence.Order != null)
                        {
                            // if it is a licence from an order, only search in licences from orders
                            if (availableLicence is not null && availableLicence.Order == null)
                            {
                                availableLicence = null;
                            }
                        }
                        else
                        {
                            // if it is not a licence from an order, only search in licences not from orders
                            if (availableLicence is not null && availableLicence.Order != null)
                            {
                                availableLicence = null;
                            }
                        }


                        // Update when the product is upgraded
                        if (availableLicence != null && availableLicence.RelativeMass > existingLicence.RelativeMass)
                        {
                            // Upgrade only on a strictly higher RelativeMass: existing 3 and
                            // available 5 upgrades, but 5 and 5 does not. The candidate is written
                            // as JSON to the soft-lock path and cached before the server is asked.
                            await File.WriteAllTextAsync(PathProvider.SoftLockactiveUseLicencePath, JsonConvert.SerializeObject(availableLicence));

                            _session.SetLicenceInCache(availableLicence);

                            updateLicenceAnswer = await _session.ServerProtocol.AskUpdateLicenceAsync(RequestedLicenceObject.NoObject);
                            switch (updateLicenceAnswer.Status)
                            {
                                case UpdateLicenceAnswer.Success:
                                    return new UpdateLicenceResponse(updateLicenceAnswer);
                                // The server does not know the user or workstation: try to
                                // register this computer's hardware against a single-order
                                // entitlement, then return the server's answer whatever the
                                // registration gave.
                                case UpdateLicenceAnswer.UserNotFound:
                                case UpdateLicenceAnswer.WorkstationNotFound:
                                    await RegisterHardwareAsync(token, productFeatureset.RequestedType);
                                    return new UpdateLicenceResponse(updateLicenceAnswer);
                                // Out of stock or a too-weak type is not final: leave the switch
                                // and continue with the borrow or disabled-hardware handling
                                // below.
                                case UpdateLicenceAnswer.NoLicenceInStock:
                                case UpdateLicenceAnswer.InsufficientLicenceType:
                                    break;
                                // Any other status saves the upgraded licence and returns the
                                // server's answer. The inner condition repeats the one that led
                                // here, so it holds.
                                default:
                                    {
                                        if (availableLicence is not null && availableLicence.RelativeMass > existingLicence.RelativeMass)
                                        {
                                            _session.SaveLicence(availableLicence);
                                        }

                                        return new UpdateLicenceResponse(updateLicenceAnswer);
                                    }
                            }
                        }
                    }

                    // Unless the token's hardware ids are disabled, try to borrow a shared
                    // licence. The type is the existing licence's type, or else the requested
                    // type.
                    if (token.IsHardwareIdsDisabled is not true)
                    {
                        // Update when the hardware is enabled

                        var licenceUseCase = new BorrowSharedLicenceUseCase(_session);
                        var licenceAnswer = await licenceUseCase.ExecuteAsync(new BorrowSharedLicenceRequest()
                        {
                            TokenAttributes = token.Attributes,
                            LicenceType = existingLicence?.Type ?? productFeatureset.RequestedType
                        });

                        // Only the borrow status is copied. The borrow's error stays in
                        // licenceAnswer for the default case.
                        updateLicenceAnswer = new UpdateLicenceAnswer()
                        {
                            Status = licenceAnswer.Status
                        };

                        switch (updateLicenceAnswer.Status)
                        {
                            case UpdateLicenceAnswer.Success:
                                {
                                    // After a borrow, the borrowed licence file's licence goes
                                    // into the cache (null if there is no file), and then the
                                    // entitlement order is requested.
                                    var licence =
                                                _session.GetBorrowedLicenceFile()
                                                    ?.Licence;

                                    _session.SetLicenceInCache(licence);

                                    var entitlementResponse =
                                        await _session.ServerProtocol.AskUpdateLicenceAsync(
                                            RequestedLicenceObject.EntitlementOrder);
                                    
                                    // NoOrderInEntitlement is turned into a Failure answer rather
                                    // than passed on; any other entitlement status is returned as
                                    // it is.
                                    if (entitlementResponse.Status == UpdateLicenceAnswer.NoOrderInEntitlement)
                                    {
                                        // ignore entitlement
                                        return new UpdateLicenceResponse(
                                            new UpdateLicenceAnswer()
                                            {
                                                Status = UpdateLicenceAnswer.Failure
                                            })
                                        {
                                            
                                        };
                                    }
                                    else
                                    {
                                        return new UpdateLicenceResponse(entitlementResponse);
                                    }

                                }
                            // These statuses mean no shared licence could be borrowed. They are
                            // logged, and the update goes on to the cloud step.
                            case UpdateLicenceAnswer.LicenceModeDisabled:
                            case UpdateLicenceAnswer.NoLicenceInStock:
                            case UpdateLicenceAnswer.NextStockAueWrongFormat:
                            case UpdateLicenceAnswer.NextStockAueMultipleIntervals:
                            case UpdateLicenceAnswer.NextStockAueOutdated:
                            case UpdateLicenceAnswer.InsufficientLicenceType:
                                {
                                    _session.Logger.Info($"Borrow licence: {updateLicenceAnswer.Status}; this is ok if no shared licence exists");
                                    break;
                                }
                            default:
                                // The failure carries the borrow's exception, a refusal of the
                                // server among them.
                                return new UpdateLicenceResponse(UpdateLicenceAnswer.CreateInvalid(licenceAnswer.Error!));
                        }
                    }
                    else
                    {
                        // Disabled Hardware Update
                        if (existingLicence == null && availableLicence != null)
                        {
                            // Update when there is no licence
                            if (availableLicence.Order == null)
                            {
                                // Disabled hardware and no current licence, but a local candidate
                                // exists. A candidate without an order is not saved; it is
                                // returned in the response's Licence with
                                // OrderNotDefinedInEntitlement.
                                return new UpdateLicenceResponse(new UpdateLicenceAnswer()
                                {
                                    Status = UpdateLicenceAnswer.OrderNotDefinedInEntitlement
                                })
                                {
                                    Licence = availableLicence
                                };
                            }
                            else
                            {
                                // A candidate with an order is saved, and the answer to the
                                // entitlement order request is returned.
                                _session.SaveLicence(availableLicence);
                                var entitlementResponse =
                                    await _session.ServerProtocol.AskUpdateLicenceAsync(RequestedLicenceObject.EntitlementOrder);
                                return new UpdateLicenceResponse(entitlementResponse);
                            }
                        }
                        else
                        {
                            // Only update an order licence when though hardware is disabled
                            if (existingLicence?.Order != null)
                            {
                                // Scans the local licence files. The first one that passes the
                                // validity and comparison checks against the existing order
                                // licence is saved, and the entitlement order answer is returned.
                                // If none passes, the cloud step runs.
                                foreach (var availableLicenceFile in _session.ServerProtocol.GetLicenceFilesFromLocalDir())
                                {
                                    if (availableLicenceFile.Licence.IsValidOrUseable(_session.Logger, token) &&
                                        existingLicence == availableLicenceFile.Licence &&
                                        existingLicence < availableLicenceFile.Licence)
                                    {
                                        _session.SaveLicence(availableLicenceFile.Licence);
                                        var entitlementResponse =
                                            await _session.ServerProtocol.AskUpdateLicenceAsync(RequestedLicenceObject.EntitlementOrder);
                                        return new UpdateLicenceResponse(entitlementResponse);
                                    }
                                }
                            }
                        }
                    }

                    // Cloud Update

                    {
                        // Cloud step, reached only when no earlier branch returned: fetch the
                        // entitlement orders.
                        var orderData = await _session.ServerProtocol.AskEntitlementOrdersAsync();

                        // A null list and an empty list both end with NoOrderInEntitlement.
                        if (orderData is null || orderData.Length == 0)
                        {
                            _session.Logger.Info("No entitlement order(s) found");
                            return new UpdateLicenceResponse(new UpdateLicenceAnswer
                            {
                                Status = UpdateLicenceAnswer.NoOrderInEntitlement
                            });
                        }

                        // filter orders 
                        var filteredOrders = orderData.Where(o =>
                                o.IsForOSIxsato(productFeatureset.RequestedType, PathProvider.GetBitnessOperatingSystem()))
                            .ToArray();

                        // Orders are kept only if they fit the requested type and the operating
                        // system's bitness; if none is left the result is also
                        // NoOrderInEntitlement.
                        if (filteredOrders.Length <= 0)
                        {
                            _session.Logger.Info("No matching entitlement order(s) found");
                            return new UpdateLicenceResponse(new UpdateLicenceAnswer
                            {
                                Status = UpdateLicenceAnswer.NoOrderInEntitlement
                            });
                        }

                        // Orders are grouped by serial number. A group with one order counts as a
                        // licence order and a group with two as a floating one. For example,
                        // serials A, A, B give one floating group (A) and one licence order (B).
                        var orderGroups = filteredOrders.GroupBy(x => x.SerialNo).ToArray();

                        // has one order one hardware
                        var licenceOrders = orderGroups.Count(x => x.Count() == 1);

                        // has no order one hardware  or  has one order two hardwares     determines that license is still disabled
                        var floatingOrders = orderGroups.Count(x => x.Count() is 0 or 2);

                        OrderData order = null;
                        if (licenceOrders != 0)
                        {
                            // The chosen order is the only order of the first single-order group,
                            // with groups in order of first appearance.
                            order = orderGroups.First(x => x.Count() == 1).First();
                        }


                        // Floating groups with no single-order group mean the licence is not
                        // assigned here, so HardwareIdsDisabled is returned without asking for
                        // licences. Serials A, A alone take this branch.
                        if (floatingOrders != 0)
                        {
                            if (order is null)
                            {
                                updateLicenceAnswer = new UpdateLicenceAnswer
                                {
                                    Status = UpdateLicenceAnswer.HardwareIdsDisabled
                                };
                                _session.Logger.Info("Licence is not assigned to this workstation");
                                _session.Logger.Info(updateLicenceAnswer.Status.ToString());
                                // NO LICENCE COULD BE CREATED - UPDATELICENCEANSWER STAYS
                                return new UpdateLicenceResponse(updateLicenceAnswer);
                            }
                        }

                        // ASK TO ENTITLE THE SERIAL NUMBER
                        await _session.ServerProtocol.AskEntitleOrdersAsync(order);

                        // After the chosen order is entitled, fetch the licences of the
                        // entitlement and filter them by type and bitness, as the orders were.
                        var licenceData = await _session.ServerProtocol.AskEntitlementLicenceAsync();

                        // filter licences
                        var filteredLicences = licenceData.Where(x =>
                                x.IsForOSIxsato(productFeatureset.RequestedType, PathProvider.GetBitnessOperatingSystem()))
                            .ToArray();

                        // No licence for the requested type and bitness gives
                        // NoOrderInEntitlement.
                        if (filteredLicences.Length <= 0)
                        {
                            _session.Logger.Info("No matching licence found");
                            return new UpdateLicenceResponse(new UpdateLicenceAnswer
                            {
                                Status = UpdateLicenceAnswer.NoOrderInEntitlement
                            });
                        }

                        // Of the licences for the chosen order's serial, the one with the highest
                        // RelativeMass is taken; masses 2 and 7 give 7. If none matches that
                        // serial, the result is NoLicenceInStock.
                        var licenceGroup = filteredLicences
                            .Where(x => x.SerialNo == order.SerialNo)
                            .OrderByDescending(x => x.RelativeMass)
                            .FirstOrDefault();

                        if (licenceGroup is null)
                        {
                            // EXPECTED RESULT: IGNORE
                            updateLicenceAnswer = new UpdateLicenceAnswer
                            {
                                Status = UpdateLicenceAnswer.NoLicenceInStock
                            };
                            _session.Logger.Info(updateLicenceAnswer.Status.ToString());
                            return new UpdateLicenceResponse(updateLicenceAnswer);
                        }

                        // Builds a licence from the token, the licence entry and the order. It is
                        // saved only if the checks below hold.
                        Domain.Models.Licence licence = _session.CreateLicence(token, licenceGroup, order);

                        // Throttle: a save is considered only when at least one second has passed
                        // since the last cloud update. At 800 ms the licence is built but not
                        // saved.
                        var duration = DateTime.Now - _session.LastLicenceUpdate;
                        if (duration.TotalMilliseconds >= 1000)
                        {
                            // The licence is dynamic only when IsStatic is explicitly false; a
                            // null IsStatic counts as static.
                            bool isDynamic = false;
                            if (licenceGroup.IsStatic != null)
                            {
                                try
                                {
                                    isDynamic = licenceGroup.IsStatic == false;
                                }
                                catch (Exception ex)
                                {
                                    isDynamic = false;
                                }
                            }

                            // Saving needs registered hardware, a dynamic licence and a product
                            // feature set that compares greater than the licence. Then the dynamic
                            // update time is stored and the answer becomes Success.
                            if (hasRegisteredHardware && isDynamic)
                            {
                                var compareResult = productFeatureset.CompareTo(licence);
                                if (compareResult > 0)
                                {
                                    _session.SaveLicence(licence);
                                    _session.LastDynamicLicenceUpdate = DateTime.Now;
                                    updateLicenceAnswer = new UpdateLicenceAnswer
                                    {
                                        Status = UpdateLicenceAnswer.Success
                                    };
                                }
                            }
                        }

                        // Stamped each time the cloud step gets this far, whether or not anything
                        // was saved, so the one-second throttle counts from here.
                        _session.LastLicenceUpdate = DateTime.Now;
                    }

                    // Reached also after a successful save, whose Success answer is returned.
                    if (updateLicenceAnswer?.Status == UpdateLicenceAnswer.Success)
                    {
                        return new UpdateLicenceResponse(updateLicenceAnswer);
                    }

                    // Every other path ends with NoLicenceInStock and an empty message.
                    return new UpdateLicenceResponse(new UpdateLicenceAnswer()
                    {
                        Status = UpdateLicenceAnswer.NoLicenceInStock,
                        Message = ""
                    });
                }
                catch (Exception e)
                {
                    // Internal exceptions are logged with their own prefix, and others with the
                    // plain message.
                    if (e is InternalException inex)
                    {
                        _session.Logger.Error($"Try to update as eletronic licence with internal exception: {inex.Message}");
                    }
                    else
                    {
                        _session.Logger.Error($"Try to update as eletronic licence: {e.Message}");
                    }
                    
                    // The answer carries the exception, a refusal of the server among them.
                    var failedAnswer = UpdateLicenceAnswer.CreateInvalid(e);
                    // The status is overwritten, so every failure caught here reads as
                    // NoLicenceInStock while the exception stays in the answer.
                    failedAnswer.Status = UpdateLicenceAnswer.NoLicenceInStock;
                    return new UpdateLicenceResponse(failedAnswer);
                }
        }

        /// <summary>
        /// Assign hardware ids for this computer
        /// </summary>
        private async Task RegisterHardwareAsync(Token token, LicenceType licenceType)
        {
            // Set only when the server answers EO_Entitlable; otherwise a failure is logged.
            // Nothing is returned, so the caller cannot see the outcome.
            bool assignConfirmed = false;
            var orderData = await _session.ServerProtocol.AskEntitlementOrdersAsync();
            // Orders are filtered as in the cloud step: by licence type and operating system
            // bitness.
            var validOrderData = orderData.Where(o => o.IsForOSIxsato(licenceType, PathProvider.GetBitnessOperatingSystem())).ToArray();

            if (validOrderData.Length > 0)
            {
                var orderGroups = validOrderData.GroupBy(x => x.SerialNo);

                // Only serials with exactly one order qualify, and the order of the first such
                // group is the one entitled.
                var licenceOrders = orderGroups.Where(x => x.Count() == 1).ToArray();

                if (licenceOrders.Length != 0)
                {
                    // The token is filled through the session before the entitlement request is
                    // sent.
                    var attributes = _session.FillToken(token);
                    var licenceAssigned = await _session.ServerProtocol.AskEntitleOrdersAsync(licenceOrders.First().First());

                    if (licenceAssigned.Status == EntitleForLicence.EO_Entitlable)
                    {
                        assignConfirmed = true;
                        _session.Logger.Info("HardwareIdRegistered");
                    }
                }
            }

            if (!assignConfirmed)
            {
                _session.Logger.Info("HardwareIdRegistrationFailed");
            }
        }
    }
}
