/*
 * Sets the assembly version, exposes internals to a test assembly, and defines three enums.
 */
using System;
using System.Reflection;

[assembly: AssemblyVersion("1.0.0.0")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Zenvotro.Tests")]

namespace MobileBullet
{
    /// <summary>
    /// Flag values are powers of two and can be combined; for example, DOSDataUpdated |
    /// EditableMessage is 5.
    /// </summary>
    [Flags]
    public enum EModelChangedEventSource
    {
    	None = 0,
    	DOSDataUpdated = 1,
    	ViewModelDataUpdated = 2,
    	EditableMessage = 4,
    	FireActionFailed = 8,
    	AcquiringMedia = 16,    // 0x00000010
    	BottomBarModel = 32,    // 0x00000020
    }
    
    public enum EMailBox
    {
    	Inbox,
    	SentPM,
    	SentEmail,
    	SentSMS,
    }
    
    public enum EOpenState
    {
    	Opened,
    	Closing,
    	Closed,
    }
    
}
