/*
 * Reduces a battery state to one of a few icon categories and maps that category to an icon
 * resource name. BatteryRepresentation computes its category once in the constructor from charging
 * state and charge level, and equality compares only that category, so two states with different
 * levels in the same band are equal. BatteryIconMapping then turns a representation, or its
 * absence, into a name.
 */
using System;
using Torvitec.App.Core.BlueConnect;
using MvvmCross;
using NLog;

namespace Torvitec.BleApp.Core.Models;

public class BatteryIconMapping
{
    public string IconForBatteryRepresentation(BatteryRepresentation? batteryRepresentation)
    {
        // No representation yet shows a full battery, the same as an unknown category.
        if (batteryRepresentation == null)
        {
            return "ic_battery_full";
        }

        switch (batteryRepresentation.BatteryIcon)
        {
            case BatteryIconCategory.Charging:
                return "ic_battery_charging";
            case BatteryIconCategory.Empty:
                return "ic_battery_empty_red";
            case BatteryIconCategory.OneQuarter:
                return "ic_battery_quarter_yellow";
            case BatteryIconCategory.OneThird:
                return "ic_battery_one_third_blue";
            case BatteryIconCategory.TwoThird:
                return "ic_battery_two_thirds_blue";
            case BatteryIconCategory.Full:
                return "ic_battery_full";
            default:
                return "ic_battery_full";
        }
    }
}

public class BatteryRepresentation : IEquatable<BatteryRepresentation>
{
    private readonly BatteryIconCategory _batteryIconCategory;

    public BatteryIconCategory BatteryIcon => _batteryIconCategory;

    public static BatteryRepresentation FromBatteryStateModel(BatteryStateModel batteryStateModel)
    {
        return new BatteryRepresentation(batteryStateModel);
    }

    public BatteryRepresentation(BatteryStateModel batteryStateModel)
    {
        _batteryIconCategory = IconForBatteryState(batteryStateModel);
    }

    public bool Equals(BatteryRepresentation? other)
    {
        if (other is null)
        {
            return false;
        }

        return BatteryIcon == other.BatteryIcon;
    }

    /// <summary>
    /// Both null is equal, exactly one null is unequal, otherwise the categories are compared via
    /// Equals.
    /// </summary>
    public static bool operator ==(BatteryRepresentation x, BatteryRepresentation y)
    {
        if (x is null && y is null)
        {
            return true;
        }

        if (x is null && y is not null)
        {
            return false;
        }

        if (x is not null && y is null)
        {
            return false;
        }

        return x!.Equals(y);
    }

    public static bool operator !=(BatteryRepresentation x, BatteryRepresentation y)
    {
        if (x is null && y is null)
        {
            return false;
        }

        if (x is null && y is not null)
        {
            return true;
        }

        if (x is not null && y is null)
        {
            return true;
        }

        // Both operands are non-null here, so this defers to == and negates it.
        return !(x == y);
    }

    private BatteryIconCategory IconForBatteryState(BatteryStateModel batteryStateModel)
    {
        if (batteryStateModel == null) return BatteryIconCategory.Full;
        // Charging takes precedence over the level, so a charging battery at 5 shows Charging, not
        // Empty.
        if (batteryStateModel.IsCharging)
        {
            return BatteryIconCategory.Charging;
        }

        int batteryLevel = batteryStateModel.ChargeLevel;
        // Cases are tried top-down and the first match wins: 15 fails <= 10 and hits <= 20, giving
        // OneQuarter; negative levels land in Empty.
        switch (batteryLevel)
        {
            case <= 10:
                return BatteryIconCategory.Empty;
            case <= 20:
                return BatteryIconCategory.OneQuarter;
            case <= 33:
                return BatteryIconCategory.OneThird;
            case <= 66:
                return BatteryIconCategory.TwoThird;
            case <= 100:
                return BatteryIconCategory.Full;
        }

        // Levels above 100 match no case and are shown as Full.
        return BatteryIconCategory.Full;
    }
}
