/*
 * Six comparison operators: equality, inequality, and strict or inclusive ordering.
 */
using System;

namespace PAL.StorageInterface.Interfaces
{
    public enum Comparison
    {
        EQUAL, UNEQUAL, LESS, GREATER, LESS_EQUAL, GREATER_EQUAL
    }
}
