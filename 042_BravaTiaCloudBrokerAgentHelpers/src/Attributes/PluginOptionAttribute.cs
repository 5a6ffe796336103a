/*
 * Stores per-plugin settings on enum fields and reads them back by reflection from an enum value.
 * Each constructor fills the read-only properties. It turns a given SampleRate into a JobDetails,
 * or uses FiveMinutes where no rate is passed, and sets any flag not passed to its default:
 * LACAvailable true, the rest false. The static getters take an enum value, find the field named
 * by its ToString, fetch this attribute from that field and return one property. GetPluginName and
 * GetPluginURL fall back to the member name at each missing step; the other getters have no
 * fallback and expect the attribute to be present.
 */
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.JobExtension;
using System;

namespace BravaTia.CloudBrokerAgent.Helpers.Attributes;
/// <summary>
/// AllowMultiple is false, so each field carries at most one instance, which the single-result
/// GetCustomAttribute lookups below rely on.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class PluginOptionAttribute : Attribute
{
    /// <summary>
    /// Recorded exactly as given; no constructor inspects it.
    /// </summary>
    public Type CredentialType { get; }
    /// <summary>
    /// Null unless an overload taking pluginName was used; GetPluginName then substitutes the
    /// member name.
    /// </summary>
    public string PluginName { get; }
    /// <summary>
    /// Null unless an overload taking pluginurl was used; GetPluginURL then returns the member name
    /// instead.
    /// </summary>
    public string PluginUrl { get; }
    /// <summary>
    /// Built in every constructor, so it is never null on a constructed instance.
    /// </summary>
    public JobDetails JobDetails { get; }
    /// <summary>
    /// True only through the overloads that take a screenShotEnable parameter.
    /// </summary>
    public bool IsScreenShotEnable { get; }
    /// <summary>
    /// Defaults to true in every overload, unlike the other flags.
    /// </summary>
    public bool LACAvailable { get; }
    public bool IsProtectedCredentialStore { get; }
    public bool LocalStorageAvailable { get; }
    public bool UsageReportAvailable { get; }
    /// <summary>
    /// Only the two overloads taking sSOAvailable can make this true.
    /// </summary>
    public bool SSOAvailable { get; }
    /// <summary>
    /// Only the final overload, which takes isAccountUrl, can make this true; every other overload
    /// leaves it false.
    /// </summary>
    public bool IsAccountUrl { get; }
    /// <summary>
    /// Resolves the display name with a fallback at each step. For a defined value, Enum.ToString
    /// gives the member name. For an undefined or combined value it gives a number or a comma list,
    /// GetField then finds no field, and that string is returned unchanged. Example: a member Foo
    /// tagged through the (Type, SampleRate) overload has no PluginName, so the result is Foo.
    /// </summary>
    public static string GetPluginName(Enum enumValue)
    {
        var fi = enumValue.GetType().GetField(enumValue.ToString());

        if (fi == null)
        {
            return enumValue.ToString();
        }

        var attribute = Attribute.GetCustomAttribute(fi, typeof(PluginOptionAttribute)) as PluginOptionAttribute;
        // The member exists but carries no PluginOptionAttribute.
        if (attribute == null)
        {
            return enumValue.ToString();
        }

        return attribute.PluginName ?? enumValue.ToString();
    }

    /// <summary>
    /// Follows the same steps as GetPluginName; when no URL was set, the result is the member name
    /// rather than null or empty.
    /// </summary>
    public static string GetPluginURL(Enum enumValue)
    {
        var fi = enumValue.GetType().GetField(enumValue.ToString());

        if (fi == null)
        {
            return enumValue.ToString();
        }

        var attribute = Attribute.GetCustomAttribute(fi, typeof(PluginOptionAttribute)) as PluginOptionAttribute;
        if (attribute == null)
        {
            return enumValue.ToString();
        }

        return attribute.PluginUrl ?? enumValue.ToString();
    }

    /// <summary>
    /// Passes the GetField result straight on, without the fallbacks above, so the value must be a
    /// defined member that carries this attribute.
    /// </summary>
    public static JobDetails GetJobDetails(Enum enumValue)
    {
        var attribute = Attribute.GetCustomAttribute(enumValue.GetType().GetField(enumValue.ToString()),
                typeof(PluginOptionAttribute)) as PluginOptionAttribute;

        return attribute.JobDetails;

    }

    /// <summary>
    /// Uses the same single-step lookup as GetJobDetails, with the same precondition on the enum
    /// value.
    /// </summary>
    public static bool GetIsScreenShotEnable(Enum enumValue)
    {
        var attribute = Attribute.GetCustomAttribute(enumValue.GetType().GetField(enumValue.ToString()),
                typeof(PluginOptionAttribute)) as PluginOptionAttribute;

        return attribute.IsScreenShotEnable;

    }

    /// <summary>
    /// Returns the isProtectedCredentialStore constructor argument, which is false when omitted.
    /// </summary>
    public static bool IsProtectedCredentialAvailable(Enum enumValue)
    {
        var attribute = Attribute.GetCustomAttribute(enumValue.GetType().GetField(enumValue.ToString()),
            typeof(PluginOptionAttribute)) as PluginOptionAttribute;

        return attribute.IsProtectedCredentialStore;
    }

    /// <summary>
    /// True unless the attribute was given lacAvailable: false.
    /// </summary>
    public static bool IsLACAvailable(Enum enumValue)
    {
        var attribute = Attribute.GetCustomAttribute(enumValue.GetType().GetField(enumValue.ToString()),
            typeof(PluginOptionAttribute)) as PluginOptionAttribute;

        return attribute.LACAvailable;
    }

    public static bool IsUsageReportAvailable(Enum enumValue)
    {
        var attribute = Attribute.GetCustomAttribute(enumValue.GetType().GetField(enumValue.ToString()),
            typeof(PluginOptionAttribute)) as PluginOptionAttribute;

        return attribute.UsageReportAvailable;
    }

    public static bool IsSSOAvailable(Enum enumValue)
    {
        var attribute = Attribute.GetCustomAttribute(enumValue.GetType().GetField(enumValue.ToString()),
            typeof(PluginOptionAttribute)) as PluginOptionAttribute;

        return attribute.SSOAvailable;
    }

    public static bool IsLocalStorageAllowed(Enum enumValue)
    {
        var attribute = Attribute.GetCustomAttribute(enumValue.GetType().GetField(enumValue.ToString()),
            typeof(PluginOptionAttribute)) as PluginOptionAttribute;

        return attribute.LocalStorageAvailable;
    }

    /// <summary>
    /// Reads IsAccountUrl, which only the overload ending in isAccountUrl can set.
    /// </summary>
    public static bool IsAccountUrlAvailable(Enum enumValue)
    {
        var attribute = Attribute.GetCustomAttribute(enumValue.GetType().GetField(enumValue.ToString()),
            typeof(PluginOptionAttribute)) as PluginOptionAttribute;

        return attribute.IsAccountUrl;
    }

    /// <summary>
    /// The overloads differ in which of pluginName, sampleRate, screenShotEnable and pluginurl they
    /// accept. All share the trailing optional flags isProtectedCredentialStore, lacAvailable
    /// (default true), localStorageAvailable and usageReportAvailable.
    /// </summary>
    public PluginOptionAttribute(Type credentialType, SampleRate sampleRate, bool isProtectedCredentialStore = false, bool lacAvailable = true, bool localStorageAvailable = false, bool usageReportAvailable = false)
    {
        CredentialType = credentialType;
        // Each instance gets its own JobDetails wrapping a new SampleRateOptions that holds the
        // given rate.
        JobDetails = new JobDetails(new SampleRateOptions { SampleRate = sampleRate });
        IsScreenShotEnable = false;
        LACAvailable = lacAvailable;
        IsProtectedCredentialStore = isProtectedCredentialStore;
        LocalStorageAvailable = localStorageAvailable;
        UsageReportAvailable = usageReportAvailable;
        SSOAvailable = false;
        IsAccountUrl = false;
    }
    /// <summary>
    /// Here a lone string after sampleRate is the URL, whereas in the overloads starting (Type,
    /// string, ...) the first string is the plugin name.
    /// </summary>
    public PluginOptionAttribute(Type credentialType, SampleRate sampleRate, string pluginurl, bool isProtectedCredentialStore = false, bool lacAvailable = true, bool localStorageAvailable = false, bool usageReportAvailable = false)
    {
        CredentialType = credentialType;
        JobDetails = new JobDetails(new SampleRateOptions { SampleRate = sampleRate });
        IsScreenShotEnable = false;
        PluginUrl = pluginurl;
        LACAvailable = lacAvailable;
        IsProtectedCredentialStore = isProtectedCredentialStore;
        LocalStorageAvailable = localStorageAvailable;
        UsageReportAvailable = usageReportAvailable;
        SSOAvailable = false;
        IsAccountUrl = false;
    }
    /// <summary>
    /// There is no rate argument, so the rate is fixed at SampleRate.FiveMinutes.
    /// </summary>
    public PluginOptionAttribute(Type credentialType, bool isProtectedCredentialStore = false, bool lacAvailable = true, bool localStorageAvailable = false, bool usageReportAvailable = false)
    {
        CredentialType = credentialType;
        JobDetails = new JobDetails(new SampleRateOptions { SampleRate = SampleRate.FiveMinutes });
        IsScreenShotEnable = false;
        LACAvailable = lacAvailable;
        IsProtectedCredentialStore = isProtectedCredentialStore;
        LocalStorageAvailable = localStorageAvailable;
        UsageReportAvailable = usageReportAvailable;
        SSOAvailable = false;
        IsAccountUrl = false;
    }
    /// <summary>
    /// The string becomes PluginName; PluginUrl stays null.
    /// </summary>
    public PluginOptionAttribute(Type credentialType, string pluginName, bool isProtectedCredentialStore = false, bool lacAvailable = true, bool localStorageAvailable = false, bool usageReportAvailable = false)
    {
        CredentialType = credentialType;
        PluginName = pluginName;
        JobDetails = new JobDetails(new SampleRateOptions { SampleRate = SampleRate.FiveMinutes });
        IsScreenShotEnable = false;
        LACAvailable = lacAvailable;
        IsProtectedCredentialStore = isProtectedCredentialStore;
        LocalStorageAvailable = localStorageAvailable;
        UsageReportAvailable = usageReportAvailable;
        SSOAvailable = false;
        IsAccountUrl = false;
    }

    /// <summary>
    /// Sets both name and URL with a custom rate; screenshots stay off.
    /// </summary>
    public PluginOptionAttribute(Type credentialType, string pluginName, SampleRate sampleRate,string pluginurl, bool isProtectedCredentialStore = false, bool lacAvailable = true, bool localStorageAvailable = false, bool usageReportAvailable = false)
    {
        CredentialType = credentialType;
        PluginName = pluginName;
        JobDetails = new JobDetails(new SampleRateOptions { SampleRate = sampleRate });
        IsScreenShotEnable = false;
        PluginUrl = pluginurl;
        LACAvailable = lacAvailable;
        IsProtectedCredentialStore = isProtectedCredentialStore;
        LocalStorageAvailable = localStorageAvailable;
        UsageReportAvailable = usageReportAvailable;
        SSOAvailable = false;
        IsAccountUrl = false;
    }

    public PluginOptionAttribute(Type credentialType, string pluginName, SampleRate sampleRate, bool isProtectedCredentialStore = false, bool lacAvailable = true, bool localStorageAvailable = false, bool usageReportAvailable = false)
    {
        CredentialType = credentialType;
        PluginName = pluginName;
        JobDetails = new JobDetails(new SampleRateOptions { SampleRate = sampleRate });
        IsScreenShotEnable = false;
        LACAvailable = lacAvailable;
        IsProtectedCredentialStore = isProtectedCredentialStore;
        LocalStorageAvailable = localStorageAvailable;
        UsageReportAvailable = usageReportAvailable;
        SSOAvailable = false;
        IsAccountUrl = false;
    }

    /// <summary>
    /// Here the bool right after credentialType is screenShotEnable, whereas in the (Type, bool,
    /// ...) overload above it is isProtectedCredentialStore. Positional bools therefore change
    /// meaning between overloads.
    /// </summary>
    public PluginOptionAttribute(Type credentialType, bool screenShotEnable, bool isProtectedCredentialStore = false, bool lacAvailable = true, bool localStorageAvailable = false, bool usageReportAvailable = false)
    {
        CredentialType = credentialType;
        JobDetails = new JobDetails(new SampleRateOptions { SampleRate = SampleRate.FiveMinutes });
        IsScreenShotEnable = screenShotEnable;
        LACAvailable = lacAvailable;
        IsProtectedCredentialStore = isProtectedCredentialStore;
        LocalStorageAvailable = localStorageAvailable;
        UsageReportAvailable = usageReportAvailable;
        // IsAccountUrl is not assigned here, so it keeps its default of false, matching the other
        // overloads.
        SSOAvailable = false;
    }

    public PluginOptionAttribute(Type credentialType, bool screenShotEnable, string pluginurl, bool isProtectedCredentialStore = false, bool lacAvailable = true, bool localStorageAvailable = false, bool usageReportAvailable = false)
    {
        CredentialType = credentialType;
        JobDetails = new JobDetails(new SampleRateOptions { SampleRate = SampleRate.FiveMinutes });
        IsScreenShotEnable = screenShotEnable;
        PluginUrl = pluginurl;
        LACAvailable = lacAvailable;
        IsProtectedCredentialStore = isProtectedCredentialStore;
        LocalStorageAvailable = localStorageAvailable;
        UsageReportAvailable = usageReportAvailable;
        SSOAvailable = false;
        IsAccountUrl = false;
    }

    public PluginOptionAttribute(Type credentialType, string pluginName, bool screenShotEnable, bool isProtectedCredentialStore = false, bool lacAvailable = true, bool localStorageAvailable = false, bool usageReportAvailable = false)
    {
        CredentialType = credentialType;
        PluginName = pluginName;
        JobDetails = new JobDetails(new SampleRateOptions { SampleRate = SampleRate.FiveMinutes });
        IsScreenShotEnable = screenShotEnable;
        LACAvailable = lacAvailable;
        IsProtectedCredentialStore = isProtectedCredentialStore;
        LocalStorageAvailable = localStorageAvailable;
        UsageReportAvailable = usageReportAvailable;
        SSOAvailable = false;
        IsAccountUrl = false;
    }

    public PluginOptionAttribute(Type credentialType, string pluginName, bool screenShotEnable, string pluginurl, bool isProtectedCredentialStore = false, bool lacAvailable = true, bool localStorageAvailable = false, bool usageReportAvailable = false)
    {
        CredentialType = credentialType;
        PluginName = pluginName;
        JobDetails = new JobDetails(new SampleRateOptions { SampleRate = SampleRate.FiveMinutes });
        IsScreenShotEnable = screenShotEnable;
        PluginUrl = pluginurl;
        LACAvailable = lacAvailable;
        IsProtectedCredentialStore = isProtectedCredentialStore;
        LocalStorageAvailable = localStorageAvailable;
        UsageReportAvailable = usageReportAvailable;
        // Here too IsAccountUrl keeps its default of false.
        SSOAvailable = false;
    }

    /// <summary>
    /// Takes a custom rate and the screenshot flag; no name or URL is set.
    /// </summary>
    public PluginOptionAttribute(Type credentialType, SampleRate sampleRate, bool screenShotEnable, bool isProtectedCredentialStore = false, bool lacAvailable = true, bool localStorageAvailable = false, bool usageReportAvailable = false)
    {
        CredentialType = credentialType;
        JobDetails = new JobDetails(new SampleRateOptions { SampleRate = sampleRate });
        IsScreenShotEnable = screenShotEnable;
        LACAvailable = lacAvailable;
        IsProtectedCredentialStore = isProtectedCredentialStore;
        LocalStorageAvailable = localStorageAvailable;
        UsageReportAvailable = usageReportAvailable;
        SSOAvailable = false;
        IsAccountUrl = false;
    }

    /// <summary>
    /// Adds a URL to the overload above, with pluginurl placed after screenShotEnable.
    /// </summary>
    public PluginOptionAttribute(Type credentialType, SampleRate sampleRate, bool screenShotEnable, string pluginurl, bool isProtectedCredentialStore = false, bool lacAvailable = true, bool localStorageAvailable = false, bool usageReportAvailable = false)
    {
        CredentialType = credentialType;
        JobDetails = new JobDetails(new SampleRateOptions { SampleRate = sampleRate });
        IsScreenShotEnable = screenShotEnable;
        PluginUrl = pluginurl;
        LACAvailable = lacAvailable;
        IsProtectedCredentialStore = isProtectedCredentialStore;
        LocalStorageAvailable = localStorageAvailable;
        UsageReportAvailable = usageReportAvailable;
        SSOAvailable = false;
        IsAccountUrl = false;
    }
    /// <summary>
    /// Takes a name, a custom rate and the screenshot flag; PluginUrl stays null.
    /// </summary>
    public PluginOptionAttribute(Type credentialType, string pluginName, SampleRate sampleRate, bool screenShotEnable, bool isProtectedCredentialStore = false, bool lacAvailable = true, bool localStorageAvailable = false, bool usageReportAvailable = false)
    {
        CredentialType = credentialType;
        PluginName = pluginName;
        JobDetails = new JobDetails(new SampleRateOptions { SampleRate = sampleRate });
        IsScreenShotEnable = screenShotEnable;
        LACAvailable = lacAvailable;
        IsProtectedCredentialStore = isProtectedCredentialStore;
        LocalStorageAvailable = localStorageAvailable;
        UsageReportAvailable = usageReportAvailable;
        SSOAvailable = false;
        IsAccountUrl = false;
    }

    //To add SSO
    public PluginOptionAttribute(Type credentialType, string pluginName, SampleRate sampleRate, bool screenShotEnable, string pluginurl, bool isProtectedCredentialStore = false, bool lacAvailable = true, bool localStorageAvailable = false, bool usageReportAvailable = false, bool sSOAvailable = false)
    {
        // Of the overloads taking both a URL and screenShotEnable, this one orders them
        // screenShotEnable then pluginurl. It is one of two overloads that let SSOAvailable be
        // set.
        CredentialType = credentialType;
        PluginName = pluginName;
        JobDetails = new JobDetails(new SampleRateOptions { SampleRate = sampleRate });
        IsScreenShotEnable = screenShotEnable;
        PluginUrl = pluginurl;
        LACAvailable = lacAvailable;
        IsProtectedCredentialStore = isProtectedCredentialStore;
        LocalStorageAvailable = localStorageAvailable;
        UsageReportAvailable = usageReportAvailable;
        SSOAvailable = sSOAvailable;
        IsAccountUrl = false;
    }
    /// <summary>
    /// The widest overload puts pluginurl before screenShotEnable, the reverse of the overload
    /// above, and it alone accepts isAccountUrl. The positional string and bool order therefore
    /// selects which of the two is used.
    /// </summary>
    public PluginOptionAttribute(Type credentialType, string pluginName, SampleRate sampleRate, string pluginurl, bool screenShotEnable, bool isProtectedCredentialStore = false, bool lacAvailable = true, bool localStorageAvailable = false, bool usageReportAvailable = false, bool sSOAvailable = false, bool isAccountUrl = false)
    {
        CredentialType = credentialType;
        PluginName = pluginName;
        JobDetails = new JobDetails(new SampleRateOptions { SampleRate = sampleRate });
        PluginUrl = pluginurl;
        IsScreenShotEnable = screenShotEnable;
        LACAvailable = lacAvailable;
        IsProtectedCredentialStore = isProtectedCredentialStore;
        LocalStorageAvailable = localStorageAvailable;
        UsageReportAvailable = usageReportAvailable;
        SSOAvailable = sSOAvailable;
        IsAccountUrl = isAccountUrl;
    }
}
