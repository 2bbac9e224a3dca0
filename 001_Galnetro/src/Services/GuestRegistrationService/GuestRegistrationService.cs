/*
 * Turns a scanned guest QR code into a check-in page. CheckInAsync parses the code, fetches the
 * station by numeric id for legacy codes or by hash for V2 codes, and hands it to OpenStation.
 * OpenStation builds the matching station view model with the stored guest details. If a page of
 * the target type is already on top of the navigation stack, only its binding context is replaced.
 * Otherwise the page is pushed at once for a logged-on user, or queued until TryDequeueNavigation
 * runs. Busy state is broadcast through MessagingCenter while a station loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using Galnetro.Api;
using Galnetro.Services.GuestRegistrationService.Messages;
using Galnetro.Storage;
using Galnetro.ViewModels;
using Bradelin.Api.Models.DataTransfer;
using Bradelin.Common;
using Bradelin.Common.Enums;
using Bradelin.Mobile.Core.Api.Contracts.Base;
using Bradelin.Mobile.Core.Logging;
using Bradelin.Mobile.Core.Logging.Enums;
using Bradelin.Mobile.Core.Services.Common;
using Bradelin.Mobile.Core.Services.Exceptions;
using Bradelin.Mobile.Modules.Login.Services;
using Xamarin.Forms;

namespace Galnetro.Services.GuestRegistrationService
{
    public class GuestRegistrationService : IGuestRegistrationService
    {
        /// <summary>
        /// Pages waiting to be pushed until the user is logged on, kept in first-in, first-out
        /// order.
        /// </summary>
        private readonly List<Page> _queue = new();
        /// <summary>
        /// Lock object that guards both _queue and _hasQueuedItems.
        /// </summary>
        private volatile object _syncLock = new object();
        /// <summary>
        /// Mirrors whether _queue is non-empty and is updated inside the lock, so HasQueuedItems
        /// can answer without locking.
        /// </summary>
        private bool _hasQueuedItems;
        
        /// <summary>
        /// The message object itself is passed as the MessagingCenter sender and its type name as
        /// the key, so subscribers register for GuestRegistrationBusyMessage with that name; the
        /// text defaults to empty.
        /// </summary>
        private void SetBusy(bool isBusy, string isBusyText = "")
        {
            LogService.Instance.LogDebug($"GuestRegistrationService.SetBusy {isBusy} {isBusyText}");
            MessagingCenter.Instance.Send(new GuestRegistrationBusyMessage(isBusy, isBusyText),
                nameof(GuestRegistrationBusyMessage));
        }
        
        /// <summary>
        /// A null or empty code is ignored. A code with missing data, a failed station lookup or an
        /// unknown type throws. The lookup-failure, OpenStation and unknown-type paths clear busy
        /// state before throwing.
        /// </summary>
        public async Task CheckInAsync(string qrCode, Page targetPage)
        {
            if (string.IsNullOrEmpty(qrCode))
                return;
            
            // targetPage must be non-null here, because its type is read for the log.
            LogService.Instance.LogDebug($"GuestRegistrationService.CheckInAsync {qrCode} {targetPage.GetType()}");

            // codeData carries the code type plus the StationId, TableId and Hash read below.
            var codeData = SofaFunctions.ParseQrCode(qrCode);
            
            switch (codeData.CodeType)
            {
                // Legacy codes name the station by numeric id and may also carry a table id.
                case EnQrCodeType.Sofa1GuestRegistration:
                    
                    // A legacy code without a station id is rejected before any API call.
                    if (!codeData.StationId.HasValue)
                        throw new ArgumentException(nameof(codeData.StationId));
                    
                    var legacyStationResult =
                        await SimpleIoc.Default.GetInstance<IGuestModuleApiClient>().GetStationAsync(codeData.StationId.Value);
                    
                    // A failed lookup clears busy state and uses the API message as the exception
                    // text.
                    if (!legacyStationResult.Success)
                    {
                        SetBusy(false);
                        throw new Exception(legacyStationResult.Message);
                    }

                    // OpenStation errors are logged, busy state is cleared, and the same exception
                    // is rethrown to the caller.
                    try
                    {
                        await OpenStation(legacyStationResult.Data, tableId: codeData.TableId, targetPage: targetPage);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.Log(ex);
                        SetBusy(false);
                        throw;
                    }

                    break;

                // V2 codes name the station by hash. The hash is also passed as stationIdentifier,
                // which makes OpenStation choose the hash view model.
                case EnQrCodeType.Sofa1GuestRegistrationV2:
                    
                    if (string.IsNullOrEmpty(codeData.Hash))
                        throw new ArgumentException(nameof(codeData.Hash));

                    var hashStationResult =
                        await SimpleIoc.Default.GetInstance<IGuestModuleApiClient>().GetStationByHashAsync(codeData.Hash);
                    
                    if (!hashStationResult.Success)
                    {
                        SetBusy(false);
                        throw new Exception(hashStationResult.Message);
                    }

                    try
                    {
                        await OpenStation(hashStationResult.Data, stationIdentifier: codeData.Hash, targetPage: targetPage);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.Log(ex);
                        SetBusy(false);
                        throw;
                    }

                    break;

                // Unknown code types log the raw code and throw a translated error.
                default:
                    SetBusy(false);
                    LogService.Instance.LogError(I18n.TranslationResources.UnknownQrCodeType +
                                                 $"Code: {qrCode}");
                    throw new Exception(I18n.TranslationResources.UnknownQrCodeType);
            }
        }

        /// <summary>
        /// Shows the station, or reports that it is inactive. A null or empty stationIdentifier
        /// selects the legacy view model keyed by RegistrationId and tableId; otherwise the hash
        /// view model is used. Neither call from CheckInAsync passes checkInIdentifier, so it is
        /// null for both.
        /// </summary>
        private async Task OpenStation(
            GuestStationDto station,
            int? tableId = null,
            string checkInIdentifier = null,
            string stationIdentifier = null,
            Page targetPage = null)
        {
            // Busy is raised here. Each return path below lowers it again, and so does the
            // caller's catch if anything throws.
            SetBusy(true, I18n.TranslationResources.LoadRestaurant);

            // An inactive station stops here with an error dialog and no navigation.
            if (!station.IsActive)
            {
                SetBusy(false);
                await SimpleIoc.Default.GetInstance<ISofa1DialogService>()
                    .ShowMessage(I18n.TranslationResources.StationIsNotActive, I18n.TranslationResources.Error);
                return;
            }

            // get database content
            var guestRegistrationDetails = await Guest1Database.Instance.GetGuestRegistrationDetailsAsync();

            // create view model
            GuestStationViewModel viewModel;

            // create view models
            if (string.IsNullOrEmpty(stationIdentifier))
                viewModel = new GuestStationLegacyViewModel(station.RegistrationId, tableId, true, station,
                    guestRegistrationDetails);
            else 
                viewModel = new GuestStationHashViewModel(stationIdentifier, checkInIdentifier, true, station,
                    guestRegistrationDetails);

            // The last entry of the navigation stack is the page on top; Last() throws if the
            // stack is empty.
            var topPage = Application.Current.MainPage.Navigation.NavigationStack.Last();

            // Pages are compared by type. When a page of the same type is already showing, it is
            // reused with the new view model and targetPage is never pushed.
            if (topPage.GetType() == targetPage.GetType())
            {
                // IsInitBusy is cleared only on this reuse path; a pushed page keeps the view
                // model's initial value.
                viewModel.IsInitBusy = false;
                topPage.BindingContext = viewModel;
            }
            else
            {
                targetPage.BindingContext = viewModel;

                // For a logged-off user the page is queued instead, and it is pushed later by
                // TryDequeueNavigation.
                if (SimpleIoc.Default.GetInstance<IUserInfoService>().GetLoginViewModel().IsLoggedOn)
                    await NavigateToCheckInAsync(targetPage);
                else
                    QueueNavigation(targetPage);
            }

            SetBusy(false);
        }

        /// <summary>
        /// Appends the page, and duplicates are allowed. The flag is set under the same lock so it
        /// always agrees with the list.
        /// </summary>
        public void QueueNavigation(Page targetPage)
        {
            LogService.Instance.LogDebug($"GuestRegistrationService.QueueNavigation {targetPage.GetType()}");
            
            lock (_syncLock)
            {
                _queue.Add(targetPage);
                _hasQueuedItems = true;
            }
        }

        /// <summary>
        /// Pushes the oldest queued page. An empty queue throws, so callers need HasQueuedItems to
        /// be true first.
        /// </summary>
        public async Task TryDequeueNavigation()
        {
            LogService.Instance.LogDebug($"GuestRegistrationService.TryDequeueNavigation");

            Page targetPage = null;
            
            lock (_syncLock)
            {
                if (_queue.Count == 0)
                    throw new Exception("no pages in queue");

                targetPage = _queue.FirstOrDefault();
                // Remove drops the first matching entry, which is the page just read.
                _queue.Remove(targetPage);
                _hasQueuedItems = _queue.Count != 0;
            }

            // The push runs after the lock is released, since C# does not allow await inside a
            // lock.
            await NavigateToCheckInAsync(targetPage!);
        }

        public async Task NavigateToCheckInAsync(Page targetPage)
        {
            LogService.Instance.LogDebug($"GuestRegistrationService.NavigateToCheckInAsync {targetPage.GetType()}");

            // Pushes regardless of login state or the queue.
            await Application.Current.MainPage.Navigation.PushAsync(targetPage);
        }

        public bool HasQueuedItems()
        {
            LogService.Instance.LogDebug($"GuestRegistrationService.HasQueuedItems {_hasQueuedItems}");

            // The flag is read without taking the lock.
            return _hasQueuedItems;
        }
    }
}
