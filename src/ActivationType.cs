/*
 * Declares the activation modes Inventory and OnCursor, which get the values 0 and 1.
 */
using UnityEngine;

/// <summary>
/// Тип активации объекта.
/// </summary>
public enum ActivationType
{
    Inventory,
    OnCursor,
}
