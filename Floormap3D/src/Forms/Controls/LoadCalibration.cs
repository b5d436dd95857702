using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CommonTools;

namespace Floormap3D.Forms.Controls
{
	public class LoadCalibrationEventArgs : EventArgs
	{
		public LoadCalibrationEventArgs(FileInfo file)
		{
			File = file;
		}

		public FileInfo File { get; private set; }
	}

	/// <summary>
	/// Lists the calibration files (*.fm3cal) found under the given folders as a tree: one node a
	/// folder, one child a file. Selecting a file raises SelectedCalibrationChanged.
	/// </summary>
	public class LoadCalibration : UserControl
	{
		private readonly TreeView _tree = new TreeView();

		public LoadCalibration()
		{
			_tree.Dock = DockStyle.Fill;
			_tree.HideSelection = false;
			_tree.AfterSelect += Tree_AfterSelect;
			Controls.Add(_tree);
		}

		public event EventHandler<LoadCalibrationEventArgs> SelectedCalibrationChanged;

		/// <summary>The selected nodes (the file of the selected one, if any).</summary>
		public NodesSelection NodesSelection { get; set; } = new NodesSelection();

		public FileInfo SelectedFile { get; set; }

		public void FillFromDirectory(DirectoryInfo[] directories)
		{
			_tree.BeginUpdate();
			_tree.Nodes.Clear();
			foreach (DirectoryInfo dir in directories.Where(d => d.Exists))
			{
				TreeNode folder = _tree.Nodes.Add(dir.FullName, dir.Name);
				foreach (FileInfo file in dir.GetFiles("*.fm3cal", SearchOption.AllDirectories).OrderBy(f => f.FullName))
				{
					TreeNode node = folder.Nodes.Add(file.FullName, Path.GetFileNameWithoutExtension(file.Name));
					node.Tag = file;
				}
				folder.Expand();
			}
			_tree.EndUpdate();
			SelectedFile = null;
		}

		private void Tree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			NodesSelection.Clear();
			NodesSelection.Add(e.Node);
			SelectedFile = e.Node.Tag as FileInfo;
			SelectedCalibrationChanged?.Invoke(this, new LoadCalibrationEventArgs(SelectedFile));
		}
	}
}
