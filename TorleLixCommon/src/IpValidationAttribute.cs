/*
 * Validation attribute for settings that hold an IP address. Without OwnIpsOnly, any string
 * IPAddress can parse passes. With it, the value must be a loopback default or exactly equal the
 * text of an address from the host's DNS entry. ValidationRestrictions offers the same values as a
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace TorleLix.Common;

public class IpValidationAttribute : BaseValidationAttribute
{
    public bool OwnIpsOnly { get; private set; }
    public string[] DefaultArray;

    public IpValidationAttribute(bool ownIpsOnly = false)
    {
        this.OwnIpsOnly = ownIpsOnly;
        this.DefaultArray = ["127.0.0.1", "::1"];
    }

    public override string DefaultValue
    {
        get { return this.DefaultArray[0]; }
    }

    public override string ValidationName
    {
        get { return "IPAddress"; }
    }

    /// <summary>
    /// Runs a DNS lookup on every read; nothing is cached.
    /// </summary>
    public static IPAddress[] LocalIPs
    {
        get
        {
            return Dns.GetHostEntry(Dns.GetHostName()).AddressList;
        }
    }

    public override Dictionary<string, object> ValidationRestrictions
    {
        get
        {
            var ownIps = LocalIPs.Select(ip => ip.ToString());

            return new Dictionary<string, object>
            {
                [VALUE_LIST] = this.DefaultArray.Concat(ownIps).ToArray(),
            };
        }
    }

    public override bool Validate(string value)
    {
        if (!IPAddress.TryParse(value, out var ip))
        {
            return false;
        }

        if (!this.OwnIpsOnly)
        {
            return true;
        }

        // The check compares text, so "0:0:0:0:0:0:0:1" parses but does not match "::1" here.
        if (this.DefaultArray.Contains(value))
        {
            return true;
        }

        foreach (var ownIp in LocalIPs)
        {
            if (value == ownIp.ToString())
            {
                return true;
            }
        }

        return false;
    }
}
