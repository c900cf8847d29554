using VaultClientOperationsLib.IntegrationComponents;
using VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// The client's connections to outside work item trackers.
	/// </summary>
	public partial class ClientInstance
	{
		/// <summary>The OnTime integration type (the only kind of tracker the client integrates with).</summary>
		public const int INTEGRATION_TYPE_ONTIME = 1;

		private OnTimeIntegrationComponent _onTime = null;

		/// <summary>
		/// Starts the integrations afresh: the next GetOnTimeIntegrationComponent builds its
		/// connection from the user's options as they are now (after the options changed).
		/// </summary>
		public void InitIntegrationComponentFramework()
		{
			_onTime = null;
		}

		/// <summary>
		/// The connection to the tracker of integration type nType, configured by the user's
		/// options; null for another type or while the user has not turned it on.
		/// </summary>
		public VaultIntegrationComponent GetOnTimeIntegrationComponent( int nType )
		{
			if ( nType != INTEGRATION_TYPE_ONTIME || UserOptions == null )
			{
				return null;
			}
			if ( _onTime == null )
			{
				_onTime = new OnTimeIntegrationComponent( UserOptions );
			}
			return _onTime.Enabled ? _onTime : null;
		}
	}
}
