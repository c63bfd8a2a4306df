/*
 * Updater type bound to the image sources nodes generator; it declares no members of its own.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.NodeGenerators;
using System.Drawing.Imaging;
using System.Resources;
using System.Windows.Forms;
using QuabeRa.Core.BusinessObjects;

namespace Brirera.Desktop.Model
{
	public class ImageSourceModelGenerator : ModelNodesGeneratorUpdater<ImageSourceNodesGenerator>
	{
	}
}
