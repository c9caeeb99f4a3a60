/*
 * Shows or hides a WinForms tab page according to whether any feature a subclass lists has its bit
 * set in Register.AppCode, and calls the subclass's TabPageSelected when the shared tab control
 * switches to this page. The constructor makes the first check; Enable and Disable repeat it
 * later.
 */
using System;
using System.Windows.Forms;
using SelnoRa.Framework;
using SelnoRa.Framework.Modules;

namespace SelnoRa.View
{
	public abstract class TabPageBase
	{
		#region Fields (3)

		private TabControl _tabControl;
		private TabPage _tabPage;
		private bool _isEnabled;

		#endregion Fields

		#region Constructors (1)

		public TabPageBase(TabControl tabControl, TabPage tabPage)
		{
			_tabControl = tabControl;
			_tabPage = tabPage;
			_tabControl.SelectedIndexChanged += new EventHandler(TabSelectedIndexChanged);
			// A page not already in the control is left out and stays disabled until Enable is
			// called.
			if (_tabControl.TabPages.Contains(_tabPage))
			{
				bool found = false;
				int feature;
				foreach (Feature featured in Feature())
				{
					feature = (int)featured;
					// Feature n tests bit n: AppCode 10 (binary 1010) with feature 3 gives mask 8,
					// which is nonzero, so the page stays.
					if ((Register.AppCode & 1 << feature) != 0)
					{
						found = true;
						break;
					}
				}

				if (found)
				{
					_isEnabled = true;
				}
				else
				{
					// No listed feature is set, or the array was empty.
					_tabControl.TabPages.Remove(_tabPage);
				}
			}
		}

		#endregion Constructors

		#region Properties (3)
		public bool IsEnabled
		{
			get { return _isEnabled; }
		}

		public bool IsVisible
		{
			get { return _isEnabled && _tabControl.SelectedTab == _tabPage; }
		}

		public TabPage Page
		{
			get { return _tabPage; }
		}

		#endregion Properties

		#region Methods (7)

		public abstract void TabPageSelected();

		protected abstract Feature[] Feature();

		private bool CheckFeature(Feature feature)
		{
			return true;
		}

		public void Enable()
		{
			if (!_isEnabled)
			{
				int feature;
				foreach (Feature featured in Feature())
				{
					feature = (int)featured;
					if ((Register.AppCode & 1 << feature) != 0)
					{
						// Add appends, so a re-enabled page lands last in the strip.
						_tabControl.TabPages.Add(_tabPage);
						_isEnabled = true;
						return;
					}
				}
			}
		}

		public void Disable()
		{
			if (_isEnabled)
			{
				_tabControl.TabPages.Remove(_tabPage);
				_isEnabled = false;
			}
		}

		protected void SelectTab(int tabIndex)
		{
			// Out-of-range indexes are ignored.
			if (tabIndex >= 0 && tabIndex < _tabControl.TabCount)
			{
				_tabControl.SelectedIndex = tabIndex;
			}
		}

		protected void Select()
		{
			if (_isEnabled)
			{
				_tabControl.SelectedTab = _tabPage;
			}
		}

		void TabSelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (_tabControl.SelectedTab == _tabPage)
			{
				TabPageSelected();
			}
		}

		#endregion Methods
	}
}
