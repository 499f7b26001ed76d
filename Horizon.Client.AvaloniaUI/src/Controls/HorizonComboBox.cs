using System;
using Avalonia.Controls;

namespace Horizon.Client.Controls;

/// <summary>
/// A combo box styled as Avalonia's own.
/// </summary>
public class HorizonComboBox : ComboBox
{
    protected override Type StyleKeyOverride => typeof(ComboBox);
}
