// Stand-in for the MahApps.Metro icon packs: the icon itself is a blank placeholder control.
using System.Windows.Controls;

namespace MahApps.Metro.IconPacks;

public enum PackIconUniconsKind
{
    ConveyorBelt
}

public enum PackIconCodiconsKind
{
    FileSubmodule
}

public class PackIconUnicons : Control
{
    public PackIconUniconsKind Kind { get; set; }
}

public class PackIconCodicons : Control
{
    public PackIconCodiconsKind Kind { get; set; }
}
