/*
 * Time spans whose numeric values equal their length in days.
 */
namespace BravaTia.Shared.Enums;

public enum TimeFrame
{
    OneDay = 1,
    Week = 7,
    OneMonth = 30,
    TwoMonths = 60,
    ThreeMonths = 90
}
