/*
 * Code-behind for the fixture settings control; it only loads the XAML.
 */
using System.Windows.Controls;
using System.Windows.Markup;

namespace Idea.Conveyor.Core.Views;

public partial class FixtureSettings : UserControl
{
    public FixtureSettings()
    {
        InitializeComponent();
    }
}
