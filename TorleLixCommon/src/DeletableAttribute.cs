/*
 * A marker attribute that can be put only on fields and carries no data.
 */
namespace TorleLix.Common;

using System;

[AttributeUsage(AttributeTargets.Field)]
public class DeletableAttribute : Attribute
{
}
