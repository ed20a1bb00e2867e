using System;
using System.Collections.Generic;

using com.quaretra.project.app.control.based;
using com.quaretra.project.client.command;
using com.quaretra.project.client.model.account;
using com.quaretra.project.client.storage;

namespace com.quaretra.project.app.control.contents
{
	/// <summary>
	/// 메시지함
	/// </summary>
	public static class MessageControl
	{
		#region Constant

		private const string CLASSNAME = "MessageControl";

		#endregion

		#region Static Property

		/// <summary>
		/// 카드 보관함이 가득 찬 채로 새 메시지가 왔는지( 받지 못한 보상이 메시지함에 있음 )
		/// </summary>
		public static bool IsNewInventoryFullMessage { get; set; }

		#endregion

		#region Static Method

		/// <summary>
		/// 서버에서 메시지 목록 받기( checkInventoryFull 이면 새 메시지가 카드 보관함이 가득 차서 온 것인지 확인 )
		/// </summary>
		public static void GetMessageList( bool checkInventoryFull, Action<API_RESULT> callback )
		{
			var known = new HashSet<long>();
			for( var iter = Storage<long, Message>.First; null != iter; iter = iter.Next )
			{
				known.Add( iter.Value.Key );
			}
			Account.getMessageList( handle =>
			{
				if( handle.isSucceed )
				{
					Client.isNewMessage = false;
					var isFull = InventoryControl.IsOpened && InventoryControl.Map.Count >= UserControl.CardInvenMaxCount;
					for( var iter = Storage<long, Message>.First; null != iter; iter = iter.Next )
					{
						if( checkInventoryFull && isFull && false == known.Contains( iter.Value.Key ) )
						{
							IsNewInventoryFullMessage = true;
						}
					}
					if( null != callback ) callback( API_RESULT.Ok );
				}
				else if( null != callback )
				{
					callback( API_RESULT.Except );
				}
			} );
		}

		#endregion
	}
}
