namespace Zentevik.Pronto.Editor
{
	using Zentevik.Pronto.Editor.CFInterfaces;

	/// <summary>An action to do in a controller element.</summary>
	public abstract class Action : Element, ICfAction
	{
		#region defines

		/// <summary>Action type.</summary>
		public abstract ActionType Type {get;}

		#endregion

		#region constructor

		/// <summary>Constructor.</summary>
		/// <param name="dataManager">Datamanager to use for data allocation.</param>
		/// <param name="id">element id</param>
		public Action(DataManager dataManager, uint id) : base(dataManager, id)
		{
		}
		
		#endregion

		#region notification switch

		/// <summary>
		/// The element's notification switch under the names the derived actions use; it is off
		/// while SuppressNotifications is set.
		/// </summary>
		protected bool Initialized
		{
			get { return notificationsEnabled; }
			set { notificationsEnabled = value; }
		}

		protected bool Changeable
		{
			get { return notificationsEnabled; }
			set { notificationsEnabled = value; }
		}

		protected bool raiseEvents
		{
			get { return notificationsEnabled; }
			set { notificationsEnabled = value; }
		}

		#endregion

		#region features

		/// <summary>Sets all dependant parameters after a load has taken place</summary>
		public override void ResolveAfterLoad()
		{
			// Nothing is resolved at this level yet; the override keeps a place for
			// action-specific resolving, which must still call the base so the element's own state
			// is set after a load.
			base.ResolveAfterLoad();
		}

		#endregion
	}
}
