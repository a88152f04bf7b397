/*
 * Runs a USB serial adapter as a port of the Serial base, either as a plain serial link or, for
 * Usb_Bluetooth, as a bridge that is dialled to a Bluetooth address with AT commands. The
 * constructor asks Android for permission on the first USB serial device it detects and registers
 * a receiver for the reply. Open then checks that permission, configures a
 * SerialInputOutputManager from the CommSettings and hooks its DataReceived event, so incoming
 * bytes flow into ProcessDataReceived. Writes go straight to the driver port and are reported
 * through SendOutCallback. Close undoes Open, hanging up the bridge first, and Reconnect is Close
 * followed by Open with the stored settings.
 */
using Android.App;
using Android.Content;
using Android.Hardware.Usb;
using Android.OS;
using Hoho.Android.UsbSerial.Driver;
using Hoho.Android.UsbSerial.Util;
using MIRITIA.Core;
using System;
using System.Collections.Generic;
using System.Threading;

namespace MIRITIA.Communication
{
    public delegate void EventHandler_MockLocation(Android.Locations.Location location);

    //------------------------------------
    //      PORT
    //------------------------------------
        public class USBPort : Serial
        {
            /// <summary>
            /// Settings of the last Open call, null until Open runs; Port reads them, so Port is
            /// valid only after Open.
            /// </summary>
            CommSettings        m_CommSettings;
            /// <summary>
            /// Action string of the USB permission reply, shared by every instance. Each
            /// constructor sets it to the app package name, so the PendingIntent and the receiver's
            /// filter match.
            /// </summary>
            static string       ACTION_USB_PERMISSION = "";

            UsbReciever                 usbReciever;
            UsbManager                  usbManager;
            IUsbSerialPort              port;
            SerialInputOutputManager    serialIoManager;

        //--------------------------------------------
            // Constructor
            public USBPort(Context context)
                : base(context)
            {
                m_context = context;

                ACTION_USB_PERMISSION = context.PackageName;
                usbManager = context.GetSystemService(Android.Content.Context.UsbService) as UsbManager;
                usbReciever = new UsbReciever(this);

                // Only the first driver found is used. With no USB serial device attached, no
                // permission is requested, and Open returns false unless a device appears later.
                IList<IUsbSerialDriver> drivers = UsbSerialProber.DefaultProber.FindAllDrivers(usbManager);

                if (drivers.Count > 0)
                {
                    IntentFilter end = new IntentFilter(USBPort.ACTION_USB_PERMISSION);
                    // Registered only when a permission request is made. The receiver unregisters
                    // itself on its first broadcast, so only one permission reply is ever handled.
                    m_context.RegisterReceiver(usbReciever, end);
                    IUsbSerialDriver driver = drivers[0];
                    // The broadcast fired by this PendingIntent carries ACTION_USB_PERMISSION,
                    // which routes the user's answer to usbReciever.
                    PendingIntent pendingIntent = PendingIntent.GetBroadcast(m_context, 0, new Intent(ACTION_USB_PERMISSION), 0);
                    usbManager.RequestPermission(driver.Device, pendingIntent);

                    bool permission = usbManager.HasPermission(driver.Device);
                }
            }



            /// Is port opened
            public override bool IsOpen
            {
                get { return Connected; }
            }

            /// Port IDENTIFIER
            public override PortType Port
            {
                // Taken from the stored settings, so the same class serves both Usb_Serial and
                // Usb_Bluetooth.
                get { return m_CommSettings.PortType; }
            }

        //------------------------ port special overridables

            public static bool AllowUSBConnection
            {
                get 
                {
                   // USB host support starts at API level 12 (Honeycomb MR1).
                   return Build.VERSION.SdkInt >= BuildVersionCodes.HoneycombMr1;
                       
                }
            }

            /// <summary>
            /// Open port serial
            /// </summary>
            /// <param name="comm">port serial com settings</param>
            /// <returns></returns>
            public override bool Open(CommSettings comm)
            {
                m_CommSettings = comm;

                // Drivers are probed again on every Open, so a device plugged in after
                // construction is found, but it is opened only if permission is already granted.
                IList<IUsbSerialDriver> drivers = UsbSerialProber.DefaultProber.FindAllDrivers(usbManager);

                if (drivers.Count > 0)
                {
                    IUsbSerialDriver driver = drivers[0];
                    // Only the first port of the first driver is opened.
                    port = driver.Ports[0];
                    if (port != null)
                    {
                        bool permission = usbManager.HasPermission(driver.Device);
                        if (permission)
                        {
                            try
                            {
                                serialIoManager = new SerialInputOutputManager(port);
                                serialIoManager.BaudRate = comm.BaudRate;
                                // Parity codes: 1 gives Even, 2 gives Odd, and any other value, 0
                                // included, gives None; Parity 3, for example, opens with no
                                // parity.
                                if (comm.Parity == 1)
                                {
                                    serialIoManager.Parity = Parity.Even;
                                }
                                else if (comm.Parity == 2)
                                {
                                    serialIoManager.Parity = Parity.Odd;
                                }
                                else
                                {
                                    serialIoManager.Parity = Parity.None;
                                }

                                serialIoManager.DataBits = (int)comm.DataBits;
                                // Only 2 selects two stop bits; any other value falls back to one.
                                if (comm.StopBits == 2)
                                {
                                    serialIoManager.StopBits = Hoho.Android.UsbSerial.Driver.StopBits.Two;
                                }
                                else
                                {
                                    serialIoManager.StopBits = Hoho.Android.UsbSerial.Driver.StopBits.One;
                                }
                                // Incoming bytes reach ProcessDataReceived through this handler;
                                // Close detaches it again before disposing the manager.
                                serialIoManager.DataReceived += SerialIoManager_DataReceived;
                                serialIoManager.Open(usbManager, 4096);

                                if (m_CommSettings.PortType == PortType.Usb_Bluetooth)
                                {
                                    // The address is passed without colons: "AA:BB:CC:DD:EE:FF"
                                    // becomes "AABBCCDDEEFF" in the ATD command.
                                    m_bConnected = BondDevice(comm.BTAddress.Replace(":", ""));
                                }
                                else
                                {
                                    m_bConnected = true;
                                }
                                WriteLogFile("USBPort opened : " + m_bConnected.ToString());

                                return m_bConnected;
                            }
                            catch (Exception ex)
                            {
                                WriteLogFile("USBPort opened ERROR: " + ex.Message);
                                // Failures while configuring or opening are logged and reported as
                                // false, not rethrown; a missing driver, port or permission also
                                // gives false.
                                return false;
                            }
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }

            public override bool Reconnect()
            {
                try
                {
                    Close();
                    // Reuses the settings saved by the last Open; an exception from either step
                    // yields false.
                    return Open(m_CommSettings);
                }
                catch
                {
                    return false;
                }
            }

            private bool BondDevice(string BTAddress)
            {
                // Widens the command timeout for the slow bridge exchange; ResetTimeout restores
                // it at the end.
                SetTimeoutTemporary(10);
                // Hayes-style sequence: escape to command mode, check attention, hang up any link,
                // then dial the address. The fixed pauses, 3.8 s in total, block the calling
                // thread, replies are not checked, and the method returns true in every case.
                SendCommand("+++" + StringConverter.CR);
                Thread.Sleep(600);

                SendCommand("AT" + StringConverter.CR);
                Thread.Sleep(600);

                SendCommand("ATH" + StringConverter.CR);
                Thread.Sleep(600);

                SendCommand("ATD" + BTAddress + StringConverter.CR);
                Thread.Sleep(2000);

                ResetTimeout();

                return true;
            }

            private void UnbondDevice()
            {
                SetTimeoutTemporary(10);

                // Escape, attention, a second escape and a hang-up drop the bridge link; the four
                // pauses block the caller for 2.4 s.
                SendCommand("+++" + StringConverter.CR);
                Thread.Sleep(600);

                SendCommand("AT" + StringConverter.CR);
                Thread.Sleep(600);

                SendCommand("+++" + StringConverter.CR);
                Thread.Sleep(600);

                SendCommand("ATH" + StringConverter.CR);
                Thread.Sleep(600);

                ResetTimeout();
            }

            private void SerialIoManager_DataReceived(object sender, SerialDataReceivedArgs e)
            {
                // Raw chunks are forwarded as they arrive, without the line framing
                // SerialReadThread applies, so any assembly into frames is left to
                // ProcessDataReceived.
                ProcessDataReceived(e.Data, e.Data.Length);
            }

            /// Close port serial
            public override void Close()
            {
                try
                {
                    if (serialIoManager != null && serialIoManager.IsOpen)
                    {
                        // The bridge is hung up while the manager is still open, because
                        // UnbondDevice needs the port to send its commands.
                        if (m_CommSettings.PortType == PortType.Usb_Bluetooth)
                        {
                            UnbondDevice();
                        }
                        serialIoManager.DataReceived -= SerialIoManager_DataReceived;
                        serialIoManager.Close();
                        serialIoManager.Dispose();
                        // Clearing port makes later WriteData calls do nothing until the next
                        // successful Open.
                        port = null;
                        serialIoManager = null;
                    }
                    // Set even when nothing was open, so a second Close only clears the flag and
                    // logs again.
                    m_bConnected = false;
                    WriteLogFile("USBPort Closed");
                }
                catch (Exception ex)
                {
                    WriteLogFile("USBPort opened ERROR: " + ex.Message);
                }
            }

            public override void WriteData(byte[] sendData, bool bWaitResponse)
            {
                // With no port held, before Open or after Close, the data is dropped without an
                // error.
                if (port != null)
                {
                    try
                    {
                        // Write errors are only logged; the caller gets no failure. The write may
                        // take up to 2 s.
                        port.Write(sendData, 2000);

                        SendOutCallback();
                    }
                    catch (Exception ex)
                    {
                        WriteLogFile("USBPort write ERROR: " + ex.Message);
                    }
                }
            }

            //======================================================================
            internal class UsbReciever : BroadcastReceiver
            {
                USBPort m_port;

                public UsbReciever(USBPort port)
                {
                    m_port = port;
                }
                public override void OnReceive(Context context, Intent intent)
                {
                    string action = intent.Action;
                    if (USBPort.ACTION_USB_PERMISSION.Equals(action))
                    {
                        lock (this)
                        {
                            UsbDevice usbDevice = (UsbDevice)intent.GetParcelableExtra(UsbManager.ExtraDevice);

                            if (intent.GetBooleanExtra(UsbManager.ExtraPermissionGranted, false))
                            {
                            }

                        }
                    }
                    context.UnregisterReceiver(this);

                }
            }


        }
}
