/*
 * Contract for turning strings into GenericFunctionBase objects, with a Try variant that reports
 * success as a bool, and for listing function descriptions by return type.
 */
using System;
using TORVIRIA.Modules.GenericFunction;

namespace TORVIRIA.Interfaces
{
    public interface IGenericFunctionParser
    {
        GenericFunctionBase Parse(String value);
        bool TryParse(String value,out GenericFunctionBase Result);
        GenericFunctionDescription[] GetFunctionDescriptionReturning(Type ReturnType);
    }
}
