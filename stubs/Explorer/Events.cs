// Stand-in for the BusinessObjects Enterprise platform: the events of the Explorer control and its built-in toolbar
// actions.
using System;
using BusinessObjects.Components.Explorer.UI;

namespace BusinessObjects.WebControls.Explorer.Events
{
	public enum EventTypeEnum
	{
		Refresh,
		ApplicationAction,
		ChangeView
	}

	/// <summary>An event of the explorer (refresh).</summary>
	public class BasicRepositoryExplorerEventArgs : EventArgs
	{
		private readonly EventTypeEnum type;

		public BasicRepositoryExplorerEventArgs(EventTypeEnum type) { this.type = type; }

		public EventTypeEnum EventType { get { return type; } }
	}

	public delegate void BasicRepositoryExplorerHandler(object sender, BasicRepositoryExplorerEventArgs args);

	/// <summary>A custom action that the page's script posted, with the selected rows.</summary>
	public class CustomActionEventArgs : EventArgs
	{
		private readonly string name;
		private readonly IUINode[] selection;

		public CustomActionEventArgs(string name, IUINode[] selection)
		{
			this.name = name;
			this.selection = selection;
		}

		public string ActionName { get { return name; } }

		public IUINode[] Selection { get { return selection; } }
	}

	public delegate void CustomActionEventHandler(object sender, CustomActionEventArgs args);

	/// <summary>A search posted from the search box: its text and search type.</summary>
	public class CustomSearchEvent : EventArgs
	{
		private readonly string text, typeId;

		public CustomSearchEvent(string text, string typeId)
		{
			this.text = text;
			this.typeId = typeId;
		}

		public string SearchText { get { return text; } }

		public string SearchTypeId { get { return typeId; } }
	}

	public delegate void CustomSearchEventHandler(object sender, CustomSearchEvent args);

	/// <summary>The explorer moved to another node or page.</summary>
	public class ActionEventArgs : EventArgs
	{
	}

	public delegate void ActionEventHandler(object sender, ActionEventArgs args);

	/// <summary>An error of the explorer and the stage of the page at which it happened.</summary>
	public class ErrorEventArgs : EventArgs
	{
		private readonly string stage;

		public ErrorEventArgs(string stage) { this.stage = stage; }

		public string AspNetLifeCycleStage { get { return stage; } }
	}

	public delegate void ErrorEventHandler(object source, ErrorEventArgs e);
}

namespace BusinessObjects.WebControls.Explorer.UI.Toolbar
{
	/// <summary>Toolbar buttons that the explorer handles itself.</summary>
	public enum BuiltInAction
	{
		Refresh,
		Delete
	}
}

namespace BusinessObjects.Ajax.Util
{
	public enum AjaxMode
	{
		NavigationOnly
	}
}
