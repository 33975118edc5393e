/*
 * Sends a device's alert emails over SMTP, using an email-alerts page mapper taken from the
 * device's XmlObjectManager. InitializeEmailAlerts loads the SMTP server saved under the device's
 * port name and picks a sender name. The SMTPServer setter writes the server back under the same
 * key. SendEmail reads up to two addresses from the mapper and uses IsRegisteredForAlert to check
 * each address's enabled alert categories against the token's alert ID. For each match it builds a
 * message with ConstructMessage and sends it. Sends use whatever _smtpServer holds at that moment.
 */
using System;
using System.Net.Mail;
using System.Collections;
using System.Resources;

using Com.HP.App.HPToolkit;
using Com.HP.App.HPToolkit.HPDevice;
using Com.HP.HPXML;
using Com.HP.HPXML.Mapper;
using Com.HP.App.HPTools;
using HPDebug = Com.HP.App.HPTools.HPDebug;


namespace Com.HP.App.Alerts
{
    /// <summary>
    /// Email alert sender that takes its addresses and per-address alert choices from the device's
    /// XML object mapper.
    /// </summary>
    public class EmailAlertsLEDM : EmailAlerts
    {
        public EmailAlertsLEDM(ClientDevice device):
                    base(device)
        {
        }

        /// <summary>
        /// Loads per-device settings into the shared fields _smtpServer and _fromAddress, which
        /// SendEmail and ConstructMessage rely on.
        /// </summary>
        public override void InitializeEmailAlerts()
        {
            HPTools.PersistedString storedValue;

            // Retrieve the saved email server address
            storedValue = (HPTools.PersistedString)HPTools.PersistenceManager.GetObject(_theDevice.PortName, "SMTPServer");

            // When nothing has been saved for this port, _smtpServer keeps the value it already
            // had.
            if (storedValue != null)
            {
                _smtpServer = storedValue.StringValue;
            }

            //saves Hostname for later use when constructing the from: end of the email
            //if Environment.MachineName is not possible, uses the "Toolbox FX" resource string
            try
            {
                _fromAddress = Environment.MachineName;
            }
            catch (Exception ex)
            {
                // Fallback sender name from the resource set, so _fromAddress is still filled when
                // the machine name cannot be read.
                _fromAddress = _sf.GetString("res_HP_ToolboxFX");

                HPTools.HPDebug.DebugOutput.WriteLine("Exception caught in EmailAlertsMonitor Constructor", 1);
                HPTools.HPDebug.DebugOutput.PrintStackTrace(ex, 1);
            }
        }

        /// <summary>
        /// The getter returns only the in-memory value, while the setter also persists it, so a
        /// server set here is found again by InitializeEmailAlerts on a later start.
        /// </summary>
        public override string SMTPServer
        {
            get { return _smtpServer; }
            set
            {
                _smtpServer = value;

                // Uses the same port-name key and "SMTPServer" name that InitializeEmailAlerts
                // reads, so the two must stay in step.
                HPTools.PersistenceManager.SetObject(_theDevice.PortName,
                        "SMTPServer", new HPTools.PersistedString(value));
            }
        }

        public override void SendEmail(AlertToken token)
        {
            HPDebug.DebugOutput.WriteLine("EmailAlertsLEDM.SendEmail() method called...", 3);

            // Both casts assume the device holds an XmlObjectManager and that it returns an
            // EMailAlertsPageElementMapper for this name. If the manager is missing, the next line
            // throws a NullReferenceException.
            XmlObjectManager manager = (XmlObjectManager) _theDevice["XmlObjectManager"];
            EMailAlertsPageElementMapper mapper = (EMailAlertsPageElementMapper) manager.GetUiElementMapper("EmailAlertsPageMapper");

            ArrayList addressArray = mapper.EmailAddressList;
            // With no address list from the mapper, the method returns without sending anything.
            if (addressArray != null)
            {
                string addr1 = null, addr2 = null;

                // The list is indexed by the enum value cast to int, so it must have an entry at
                // that position or ArrayList throws ArgumentOutOfRangeException. A null entry
                // means the address is not configured and is skipped.
                if (addressArray[(int)UiElementMapper.UiEmailAddressIds.ADDRESS1] != null)
                {
                    addr1 = (string)addressArray[(int)UiElementMapper.UiEmailAddressIds.ADDRESS1];

                    //now find out if it is registered for this alert.
                    ArrayList list1 = mapper.GetEnabledEmailAlertsList(UiElementMapper.UiEmailAddressIds.ADDRESS1);

                    // The token's alert ID is matched against this address's enabled categories.
                    // For example, PaperJam passes only if ALERT_CLEAR_PAPER_PATH is in list1.
                    if (IsRegisteredForAlert(list1, token.LedmErrorCode.productStatusAlertID))
                    {
                        MailMessage message = ConstructMessage(addr1, token);

                        HPDebug.DebugOutput.WriteLine("EmailAlerts.SendEmail(), sending {0} message for e-mail address 1",
                            3, token.LedmErrorCode.productStatusAlertID.ToString());

                        // A new client is made for each send, using the current server value and
                        // the default network credentials of the running user. A failure in Send is not
                        // caught here, so when address 1 fails, address 2 is never tried.
                        using (SmtpClient smtpClient = new SmtpClient(_smtpServer))
                        {
                            smtpClient.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                            smtpClient.Send(message);
                        }
                    }
                }


                // Address 2 is checked on its own, so one alert can be sent to both addresses as
                // separate messages.
                if (addressArray[(int)UiElementMapper.UiEmailAddressIds.ADDRESS2] != null)
                {
                    addr2 = (string)addressArray[(int)UiElementMapper.UiEmailAddressIds.ADDRESS2];

                    //now find out if it is registered for this alert.
                    ArrayList list2 = mapper.GetEnabledEmailAlertsList(UiElementMapper.UiEmailAddressIds.ADDRESS2);

                    if (IsRegisteredForAlert(list2, token.LedmErrorCode.productStatusAlertID))
                    {
                        MailMessage message2 = ConstructMessage(addr2, token); 

                        HPDebug.DebugOutput.WriteLine("EmailAlerts.SendEmail(), sending {0} message for e-mail address 2",
                            3, token.LedmErrorCode.productStatusAlertID.ToString());

                        using (SmtpClient smtpClient2 = new SmtpClient(_smtpServer))
                        {
                            smtpClient2.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                            smtpClient2.Send(message2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any enabled category maps to the given alert ID, and false for a
        /// null or empty list. Example: for [ALERT_DOOR_OPEN, ALERT_CARTRIDGE_LOW] and
        /// CartridgeLow, the first item fails and breaks, the second matches and returns true.
        /// </summary>
        protected bool IsRegisteredForAlert(ArrayList enabledAlerts, UiElementMapper.UiProductStatusAlertID alertID)
        {
            if(enabledAlerts != null)
            {
                // Each element is unboxed to UiEmailAlertList, so an element of another type
                // throws InvalidCastException.
                foreach (UiElementMapper.UiEmailAlertList list in enabledAlerts)
                {
                    // A category with no case here never matches, and the loop moves on to the
                    // next entry.
                    switch (list)
                    {
                        case UiElementMapper.UiEmailAlertList.ALERT_ATTENTION_REQUIRED:
                            if (alertID == UiElementMapper.UiProductStatusAlertID.RequestToLoadPaperType)
                            {
                                return true;
                            }
                            break;
                        case UiElementMapper.UiEmailAlertList.ALERT_CARTRIDGE_PROBLEM:
                            if (alertID == UiElementMapper.UiProductStatusAlertID.InstallSuppliesOrAccessories)
                            {
                                return true;
                            }
                            break;
                        case UiElementMapper.UiEmailAlertList.ALERT_INTERVENTION_REQUIRED:
                            if (alertID == UiElementMapper.UiProductStatusAlertID.DeviceIsAsleep)
                            {
                                return true;
                            }
                            break;
                        case UiElementMapper.UiEmailAlertList.ALERT_CANNOT_PRINT_JOB:
                            if (alertID == UiElementMapper.UiProductStatusAlertID.ErrorPrintingReceivedJob)
                            {
                                return true;                            
                            }
                            break;
                        case UiElementMapper.UiEmailAlertList.ALERT_CLEAR_PAPER_PATH:
                            if (alertID == UiElementMapper.UiProductStatusAlertID.PaperJam)
                            {
                                return true;
                            }
                            break;
                        case UiElementMapper.UiEmailAlertList.ALERT_DOOR_OPEN:
                            if (alertID == UiElementMapper.UiProductStatusAlertID.DoorOpen)
                            {
                                return true;
                            }
                            break;
                        case UiElementMapper.UiEmailAlertList.ALERT_CARTRIDGE_LOW:
                            if (alertID == UiElementMapper.UiProductStatusAlertID.CartridgeLow)
                            {
                                return true;
                            }
                            break;
                        case UiElementMapper.UiEmailAlertList.ALERT_GENERAL_SERVICE_REQUIRED:
                            // This is the only category that covers several alert IDs; any one of
                            // these four counts as a match.
                            if (alertID == UiElementMapper.UiProductStatusAlertID.ServiceRequestedPowerCycleThePrinter
                                || alertID == UiElementMapper.UiProductStatusAlertID.ServicePowerCyclePrinter
                                || alertID == UiElementMapper.UiProductStatusAlertID.ServiceDevice
                                || alertID == UiElementMapper.UiProductStatusAlertID.NotSupportedProduct)
                            {
                                return true;
                            }
                            break;
                        case UiElementMapper.UiEmailAlertList.ALERT_TEST_EMAIL:
                            if (alertID == UiElementMapper.UiProductStatusAlertID.InvalidSuppliesError)
                            {
                                return true;
                            }
                            break;
                    }
                }
            }
            // Reached when the list is null or no enabled category maps to alertID.
            return false;
        }
    }
}
