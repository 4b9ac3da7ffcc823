/*
 * Drives a six-channel networked power switch over HTTP with Basic authentication. Connecting
 * splits the address string into IP, user name and password, then proves the link by querying
 * channel 1, and a 401 reply is reported as a bad login. Each set or query builds a command
 * holding a query string and a description, sends it as a GET to the switch's JSON endpoint, and
 * wraps the reply in a response object. That object parses flat key/value pairs and throws when
 * the error entry is not "0". Setting a channel is followed by polling its state until it matches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
  public class VFAll4076 : VFBaseInstrument, IVFPowerSwitch
  {
    private const int NumberOfChannels = 6;
    private const string InvalidLoginMessage = "error: (401) Unauthorized";
    private string m_IP;
    private string m_Username;
    private string m_Password;

    public VFAll4076() : base("VFALL4076")
    {
      m_company.Value = "Allnet";
      m_model.Value = "ALL4076";
    }

    private string ConnectionErrorMessage => "Cannot connect to " + Model + " power switch.";

    protected override void ConnectSpecific(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
    {
      // Returns early so repeated connects, or the no-device mode, never re-parse the address or
      // contact the switch.
      if (Connected || DoNotConnect)
        return;
      if (string.IsNullOrEmpty(address))
      {
        throw new Exception(ConnectionErrorMessage + " No address was set.");
      }
      base.ConnectSpecific(address, timeOut, queryIdentity, performReset);
      // Parsing must come before the test because every HTTP request uses the stored IP and
      // credentials.
      ParseAddress(address);
      TestConnection();
    }

    private void ParseAddress(string address)
    {
      // For example "host;user;pass" gives IP host, user name user and password pass, and any
      // parts after the third are ignored.
      string[] items = address.Split(new char[] { ';' });
      if (items.Length < 3)
        throw new Exception(ConnectionErrorMessage + " The address does not contain all the required parts (IP, username and password in that order, separated by ';').");

      m_IP = items[0];
      m_Username = items[1];
      m_Password = items[2];
    }

    private void TestConnection()
    {
      try
      {
        // A channel 1 query is the round-trip check, so both HTTP failures and a nonzero device
        // error end up in the catch.
        GetState(1);
      }
      catch (Exception ex)
      {
        string message = ConnectionErrorMessage;
        // A 401 status message contains this text, so it is turned into a credential hint while
        // the original exception is kept as the inner one.
        if (ex.Message.Contains(InvalidLoginMessage))
          message += " Invalid username or password."; 
        throw new Exception(message, ex);
      }
    }

    public int GetNumberOfChannels()
    {
      return NumberOfChannels;
    }

    public void SetState(int channel, bool state)
    {
      if (DoNotConnect)
        return;
      VFAll4076Command command = VFAll4076Command.SetState(channel, state);
      SendCommand(command);
      // Confirms the switch really reached the state, because the set reply is only checked for an
      // error code.
      CheckState(channel, state);
    }

    public bool GetState(int channel)
    {
      // In no-device mode a query reports the channel as on without sending anything.
      if (DoNotConnect)
        return true;
      VFAll4076Command command = VFAll4076Command.GetState(channel);
      VFAll4076Response response = SendCommand(command);
      return response.State;
    }

    public void SetBasicAuthHeader(WebRequest request, string userName, string password)
    {
      string authInfo = userName + ":" + password;
      // The value is the base64 of "user:password", encoded with the system default code page.
      authInfo = Convert.ToBase64String(Encoding.Default.GetBytes(authInfo));
      request.Headers["Authorization"] = "Basic " + authInfo;
    }

    private void CheckState(int channel, bool requestedState)
    {
      // Allows up to four reads with a 500 ms pause after each mismatch, so about 2 s at most
      // before throwing. For example, a match on the third read returns after about 1 s.
      int retries = 4;
      do
      {
        if (GetState(channel) == requestedState)
          return;
        Thread.Sleep(500);
        retries--;
      }
      while (retries > 0);
      throw new Exception("Intended state (" + (requestedState ? "enabled" : "disabled") + ") of channel " + channel + " not reached within timeout.");
    }

    private VFAll4076Response SendCommand(VFAll4076Command command)
    {
      Stopwatch timer = Stopwatch.StartNew();
      // For example, SetState(3, true) requests "/xml/jsonswitch.php?id=3&set=1" on the stored IP.
      string urlAndCommand = "http://" + m_IP + "/xml/jsonswitch.php?" + command.RequestParameters;
      string responseString = SendHttpRequest(urlAndCommand);
      timer.Stop();
      // The description is cut to 50 characters for the trace log.
      Log.Tracing("Duration of sending command is: " + command.Description.Substring(0, Math.Min(command.Description.Length, 50)) + " to the instrument is: " + timer.Elapsed);
      VFAll4076Response response = new VFAll4076Response(command.Description, responseString);
      return response;
    }

    private string SendHttpRequest(string urlAndCommand)
    {
      HttpWebRequest request;
      request = HttpWebRequest.Create(urlAndCommand) as HttpWebRequest;
      SetBasicAuthHeader(request, m_Username, m_Password);
      request.Proxy = null;
      // The HTTP timeout follows the instrument's TimeOut setting.
      request.Timeout = (int)TimeOut.TotalMilliseconds;
      request.ProtocolVersion = HttpVersion.Version11;
      using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
      {
        using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.Default))
        {
          return sr.ReadToEnd();
        }
      }
    }
  }

  internal class VFAll4076Command
  {
    internal string RequestParameters { get; private set; }

    internal string Description { get; private set; }

    private VFAll4076Command() { }

    internal static VFAll4076Command SetState(int channel, bool state)
    {
      VFAll4076Command command = new VFAll4076Command();
      command.RequestParameters = "id=" + channel + "&set=" + (state ? 1 : 0);
      command.Description = (state ? "enable" : "disable") + " channel " + channel;
      return command;
    }
    internal static VFAll4076Command GetState(int channel)
    {
      VFAll4076Command command = new VFAll4076Command();
      command.RequestParameters = "id=" + channel;
      command.Description = "query channel " + channel + " state";
      return command;
    }
  }

  internal class VFAll4076Response
  {
    private Dictionary<string, string> m_Entries;
    private string m_RequestedAction;

    internal VFAll4076Response(string requestedAction, string responseString)
    {
      m_RequestedAction = requestedAction;
      m_Entries = ParseResponseString(responseString);
      CheckError();
    }

    private Dictionary<string, string> ParseResponseString(string responseString)
    {
      Dictionary<string, string> dict = new Dictionary<string, string>();
      // For example, {"result":{"error":"0","status":"1"}} loses its outer braces and "result"
      // prefix, then splits on commas into error=0 and status=1.
      string trimmed = responseString.Trim(new char[] { '{', '}', ' ' });
      if (trimmed.StartsWith("\"result\":"))
      {
        trimmed = trimmed.Split(new char[] { ':' }, 2)[1];
        trimmed = trimmed.Trim(new char[] { '{', '}', ' ' });
      }
      string[] keyValuePairs = trimmed.Split(new Char[] { ',' });
      foreach (string keyValue in keyValuePairs)
      {
        string trimmedPair = keyValue.Trim(new char[] { '{', '}', ' ' });
        string[] items = trimmedPair.Split(new Char[] { ':' });
        string key = items[0].Trim(new char[] { '\"', ' ' });
        string value = items[1].Trim(new char[] { '\"', ' ' });
        // A key repeated in one reply makes Add throw.
        dict.Add(key, value);
      }
      return dict;
    }

    private void CheckError()
    {
      // A reply without an error entry throws KeyNotFoundException here.
      string error = m_Entries["error"];
      if (error != "0") // no error
      {
        string errorMessage = error;
        if (m_Entries.ContainsKey("text"))
          errorMessage += ": '" + m_Entries["text"] + "'";
        throw new Exception("Failed to " + m_RequestedAction + ". Error " + errorMessage);
      }
    }

    /// <summary>
    /// Only "1" counts as on, and a reply without a status entry throws.
    /// </summary>
    internal bool State { get { return m_Entries["status"] == "1"; } }
  }
}
