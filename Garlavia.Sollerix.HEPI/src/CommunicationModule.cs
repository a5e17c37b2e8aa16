using System;
using MadWizard.WinUSBNet;
using System.Diagnostics;

using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
  public class CommunicationModule : IDisposable
  {
    // Stores the retry count for command.
    private Semaphore _Lock = new Semaphore(1,1);
    /// <summary>
    /// Two retries allow up to three attempts per command.
    /// </summary>
    private const int DEFAULT_COMMAND_RETRY = 2;

    private static string _debugData = string.Empty;
    private static DateTime _lastSave = DateTime.MinValue;

    private const int MAX_USB_RESPONSE = 256 * 36;
    private const int USB_TRANSFER_TIMEOUT = 6000;
    private USBInterface _iface;
    private bool _isOpen = false;

    //For tracking times between usb communications with a sonde
    private DispatcherTimer _timer;
    private DateTime _lastCommunicationToSonde;

    // Dispose track.
    private bool _disposed = false;

    public CommunicationModule()
    {
      this.SetupModule(null);
    }

    public CommunicationModule(USBDeviceInfo info)
    {
      this.SetupModule(info);
    }

    private void SetupModule(USBDeviceInfo info)
    {
      this.Descriptor = new ProtocolDescriptor(info);
      try
      {
        if (info != null)
        {
          // This is set only when device info is given. Dispose skips _currentDevice when it is
          // this instance, which avoids recursing into itself.
          this._currentDevice = this;
          this.TheDevice = new USBDevice(info);
        }

      }
      catch (Exception e)
      {
        this._isOpen = false;
      }

      System.Diagnostics.Debug.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(System.Console.Out));
      System.Diagnostics.Debug.AutoFlush = true;
    }

    /// <summary>
    /// The function that is used by all windows for executing the commands in devices.
    /// If there is a communication error, reset the error data and retry
    /// </summary>
    public HEPI_ErrorCodesEnum ExecuteCommand(HEPICommand cmd, int numRetries = DEFAULT_COMMAND_RETRY)
    {
      HEPI_ErrorCodesEnum hepiErrorNum = HEPI_ErrorCodesEnum.UNKNOWN_ERROR;  // 0x7FFF=32767 unknown error

      if (!_isOpen)
        return hepiErrorNum;

      if (SendReceive(cmd, numRetries) == true)
      {
        hepiErrorNum = HEPI_ErrorCodesEnum.HEPI_NO_ERROR;
      }

      // Set after every call made while open, whether it succeeded or failed.
      this._lastCommunicationToSonde = DateTime.Now;
      return hepiErrorNum;
    }


    /// <summary>
    /// Opens usb channel and reads from it until timeout
    /// </summary>
    private bool SendReceive(HEPICommand cmd, int numRetries)
    {
      // Replies larger than 9216 bytes (256 * 36) cannot be received; the reply is trimmed to the
      // bytes actually read.
      byte[] response = new byte[MAX_USB_RESPONSE];
      int numBytesRead = 0;
      int retries = 0;
      bool retVal = false;
      bool retry = false;

      // The command is compiled before the lock is taken, so each retry compiles it again.
      cmd.CompileData();
      try
      {
        // The semaphore is not reentrant. The finally block releases it before the retry below
        // calls this method again.
        _Lock.WaitOne();

        cmd.CommError = false;        
        cmd.ParseError = false;
        cmd.ResponseStatusError = false;
        
        byte[] cmdStream = cmd.CommandStream();
        DebugLogWireBuffer("Command", cmdStream, false);

        // Method for handling a retry response from instrument.
        do
        {
          retries++;          
          // Discards stale input so the read below pairs with this write.
          _iface.InPipe.Flush();
          _iface.OutPipe.Write(cmdStream);
          numBytesRead = _iface.InPipe.Read(response);
          
          // check for a retry READDATE_STAGE_RETRY_RESP = 0x12 response
          if ((numBytesRead > 0) && (response[1] == 0x12))
          {
            Thread.Sleep(100);	// giver the sonde some time to respond
          }
        }
        while ((numBytesRead > 0) && (response[1] == 0x12) && (retries <= numRetries));

        // Create and initialize a buffer to put the response into.
        cmd.Response = new byte[numBytesRead];
        // An empty read leaves Response empty, so reading byte 1 throws and is handled by the
        // general catch.
        Array.Copy(response, cmd.Response, numBytesRead);

        cmd.ResponseStatus = cmd.Response[1];  // make sure we give the instrument status
                                               // even on bad CRC
        if (ResponseValid(cmd) == true)
        {
          DebugLogWireBuffer("Response", cmd.Response, true);

          if (cmd.DecodeResponse(cmd.Response) == true)
          {
            // successfull command
            retVal = true;
          }
          else
          {
            // Retry the command if needed
            if (numRetries > 0)
              retry = true;

            retVal = false;
          }
        }
        else
        {
          DebugLogWireBuffer("Bad Response", cmd.Response, true);

          // retry command if needed
          if (numRetries > 0)
            retry = true;
        }
      }
      catch (USBException)
      {
        // pass the USBException up, in case windows attempts to reinstall driver
        throw;
      }
      catch (Exception ex)
      {
        retVal = false;

        // exclude the SystemPing command so we don't see errors late at night if something happens with the USB cable
        if (!(cmd is SystemPingCommand) && numRetries == 0)
        {
          cmd.CommError = true;
          cmd.CommErrorDescription = $"Error with command: 0x{cmd.Command.ToString("x2")}  error: {ex.Message}";
            Exception innerEx = ex;
          while (innerEx.InnerException != null)
          {
            // Inner exception messages are appended in nesting order, separated by commas.
            cmd.CommErrorDescription += ", " + innerEx.InnerException.Message;
            innerEx = innerEx.InnerException;
          }
          DebugLogWireBuffer(cmd.CommErrorDescription, new byte[0], false);
        }

        if ((ex is USBException) || (_iface == null))
        {
          // The module stays closed unless reinitialization succeeds, so later ExecuteCommand
          // calls return UNKNOWN_ERROR without touching the pipes.
          this._isOpen = false;

          if (_theDevice != null)
          {
            try
            {
              _theDevice.Initialize();
              _iface = _theDevice.Interfaces[0];
              _iface.InPipe.Policy.PipeTransferTimeout = USB_TRANSFER_TIMEOUT;
              _iface.OutPipe.Policy.PipeTransferTimeout = USB_TRANSFER_TIMEOUT;
              this._isOpen = true;
              _iface.InPipe.Flush();

              if ((numRetries > 0) && (!(cmd is SystemPingCommand)))
                retry = true;

            }
            catch (Exception e)
            {
              this._isOpen = false;
              numRetries = 0;   // We should not have another shot, user should be alerted
            }
          }
        }
      }
      finally
      {
        _Lock.Release();
      }

      if (retry)
      {
        return SendReceive(cmd, numRetries - 1);
      }

      return retVal;
    }

    /// <summary>
    /// Returns validity of response packet as true or false
    /// Checks if the CRC is bad, if the response status is zero or if the numBytes read are wrong
    /// </summary>
    protected virtual bool ResponseValid(HEPICommand cmd)
    {
      bool returnValue = true;

      // the packet->dataCRC must correspond to the current response packet, so we check
      // this first and return false if the CRC's don't match.
      if (cmd.CRCBitsMatch(cmd.Response) == false)
      {
        returnValue = false;
        cmd.CommError = true;
        cmd.CommErrorDescription = "Response CRC mismatch error detected.";
      }
      else if (cmd.ResponseStatus != 0)
      {   // Intruments response to a bad command
        returnValue = false;
        cmd.ResponseStatusError = true;
      }
      else
      {
        // Check retrieved data is of the correct size
        if ((cmd.ResponseSizeVaries && cmd.Response.Length < cmd.ResponseSizeInBytes) ||
          (!cmd.ResponseSizeVaries && cmd.Response.Length != cmd.ResponseSizeInBytes))
        {
          returnValue = false;
          cmd.ParseError = true;
          cmd.ParseErrorDescription = cmd.GetType().Name +
                                      string.Format(": Response data byte count is {0} should be {1}",
                                                    cmd.Response.Length, cmd.ResponseSizeInBytes);
        }

        // Bytes 2-3 hold the payload length in the machine's byte order. A reply shorter than 4
        // bytes makes this throw.
        UInt16 numBytes = (UInt16)(BitConverter.ToUInt16(cmd.Response, 2));
    
        // For example, a payload of 10 bytes means the reply must be exactly 16 bytes. When both
        // length checks fail, this description replaces the earlier one.
        if (((numBytes + 1 + 1 + 2 + 2) != cmd.Response.Length)) // byte + numBytes + resp + len + crc
        {
          returnValue = false;
          cmd.ParseError = true;
          cmd.ParseErrorDescription = cmd.GetType().Name +
                                      string.Format(": Response data byte count is {0} and is calculated to be {1}",
                                                    cmd.Response.Length, (numBytes+6).ToString());
        }
      }
      return returnValue;
    }

    private static void DebugLogWireBuffer(string prefix, byte[] data, bool flush)
    {
    }

    /// <summary>
    /// Reenumerates USB Devices.
    /// </summary>
    public void RenumerateDevice()
    {
      if (this._currentDevice != null && this._currentDevice != this)
      {
        this._currentDevice.Dispose();
      }
      this._currentDevice = null;

      Guid deviceInterfaceGuid = new Guid("5CDFC80A-76BC-43d8-AB80-F29665B1C787");
      this._currentDevice = GetSingleDevice(deviceInterfaceGuid);
    }

    public USBDevice TheDevice
    {
      get { return _theDevice; }
      set 
      { 
        _theDevice = value;

        // A null device marks the module closed, so ExecuteCommand returns UNKNOWN_ERROR.
        if (_theDevice != null)
        {
          _iface = _theDevice.Interfaces[0];
          this.Interfaces = new ProtocolInterfaceCollection(_theDevice.Interfaces);
          _iface.InPipe.Policy.PipeTransferTimeout = USB_TRANSFER_TIMEOUT;
          _iface.OutPipe.Policy.PipeTransferTimeout = USB_TRANSFER_TIMEOUT;
          _iface.InPipe.Flush();
          this._isOpen = true;
        }
        else
        {
          this.Interfaces = null;
          this._isOpen = false;
        }
      }
    }

    private USBDevice _theDevice;

    public CommunicationModule CurrentDevice
    {
      get { return this._currentDevice; }
    }

    private CommunicationModule _currentDevice;

    public void Dispose()
    {
      // Dispose of unmanaged resources.
      Dispose(true);
      // Suppress finalization.
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (_disposed)
      {
        return;
      }

      if (disposing)
      {
        if (_currentDevice != null)
        {
          // Without this check, disposing would call back into this same instance.
          if (_currentDevice != this)
          {
            _currentDevice.Dispose();
          }
        }

        if (_theDevice != null)
        {
          _theDevice.Dispose();
          this._isOpen = false;
        }
      }
      _disposed = true;
    }

    private USBPipeCollection  Pipes { get; set; }

    public ProtocolInterfaceCollection Interfaces { get; private set; }
    public ProtocolDescriptor Descriptor { get; private set; }

    public static CommunicationModule GetSingleDevice(Guid guid)
    {
      USBDeviceInfo[] devices = USBDevice.GetDevices(guid);
      return (devices.Length > 0) ? new CommunicationModule(devices[0]) : null;
    }

    private int _pipeTransferTimeout;

    public int PipeTransferTimeout
    {
      get
      {
        return this._pipeTransferTimeout;
      }

      set
      {
        this._pipeTransferTimeout = value;

        if (_theDevice != null)
        {
          _theDevice.Interfaces[0].InPipe.Policy.PipeTransferTimeout = this._pipeTransferTimeout;
        }
      }
    }

    public DateTime LastCommunicationTime
    {
      get { return this._lastCommunicationToSonde; }
    }
  }
}
