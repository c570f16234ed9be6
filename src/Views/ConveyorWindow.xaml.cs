/*
 * Builds the conveyor window and its view model, binding the window's Loaded and Closed events to
 * the commands that start the position timer and stop it.
 */
using Idea.Conveyor.Core.ViewModels;
using MahApps.Metro.Controls;
using System.Windows.Markup;

namespace Idea.Conveyor.Core.Views;

public partial class ConveyorWindow : MetroWindow
{
    public ConveyorWindow()
    {
        InitializeComponent();
        var viewModel = new ConveyorWindowViewModel();
        DataContext = viewModel;
        Loaded += (_, _) => viewModel.OnLoadedCommand.Execute();
        Closed += (_, _) => viewModel.OnClosedCommand.Execute();
    }
}
