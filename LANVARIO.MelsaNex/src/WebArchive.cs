using System.Windows;
using System.Windows.Controls;
using TeltaTro;



namespace LANVARIO.MelsaNex
{
}
