/*
 * Defines enums for units, click adjustment and logging, where each LogLevel is assembled from
 * LogTypes bits.
 */
using System;
namespace InfinityCommon
{
    public enum UnitType
    {
        English,
        Metric
    }

    public enum DistanceUnit
    {
        Unknown,Inches,Feet,Yards,Miles,Millimeters,Centimeters,Meters,Kilometers
    }
    public enum VelocityUnit
    {
        Unknown,FeetPerSecond,MilesPerHour,MetersPerSecond,KilometersPerHour
    }
    public enum MinuteOfAngleOption
    {
        Off,EightClicksPerMinute,FourClicksPerMinute,TwoClicksPerMinute,OneClickPerMinute,Milliradian
    }


    public enum LogLevel
    {
        None,
        /// <summary>
        /// Each level ORs one more LogTypes bit onto the level before it, so the levels nest:
        /// Information = 1|2|4|8|16|32 = 63, and DebugMessage = 255.
        /// </summary>
        SystemMessage = LogTypes.SystemMessage,
        Exception = SystemMessage | LogTypes.Exception,
        Critical = Exception | LogTypes.Critical, 
        Unexpected = Critical | LogTypes.Unexpected,
        WarningEvent = Unexpected | LogTypes.Warning,
        Information = WarningEvent | LogTypes.Information, 
        Message = Information | LogTypes.Message,
        DebugMessage = Message | LogTypes.DebugMessage,
        /// <summary>
        /// In two's complement, -1 has every bit set, so it includes every LogTypes flag.
        /// </summary>
        AllMessages = -1
    }
    [Flags]
    public enum LogTypes
    {
        None,
        SystemMessage = 1,
        Exception = 2,
        Critical = 4,
        Unexpected = 8,
        Warning = 16,
        Information = 32,
        Message = 64,
        DebugMessage = 128,
        /// <summary>
        /// These aliases share values with earlier members, so both names parse to the same flag.
        /// </summary>
        Error = Exception,
        Fatal = Critical,
        Info = Information,
        Debug = DebugMessage,
        Success = Message,
        UI = Message,
        Constructors = DebugMessage
    }
}
