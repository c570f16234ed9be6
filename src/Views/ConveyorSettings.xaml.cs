/*
 * Code-behind for the conveyor settings control; it only loads the XAML.
 */
using System.Windows.Controls;
using System.Windows.Markup;

namespace Idea.Conveyor.Core.Views;

public partial class ConveyorSettings : UserControl
{
    public ConveyorSettings()
    {
        InitializeComponent();
    }
};
