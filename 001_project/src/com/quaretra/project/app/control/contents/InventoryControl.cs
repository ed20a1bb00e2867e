using System;
using System.Collections.Generic;
using System.Linq;

using com.quaretra.project.app.control.based;
using com.quaretra.project.client.command;
using com.quaretra.project.client.model.account;
using com.quaretra.project.client.storage;
using static Ext.Unity3D.Cdn.WWWFile;

namespace com.quaretra.project.app.control.contents
{
	/// <summary>
	/// 인벤토리
	/// </summary>
	public class InventoryControl
	{
		#region Constant

		private const string CLASSNAME = "InventoryControl";

		#endregion

		#region Static Property

		/// <summary>
		/// 데이터 준비 여부
		/// </summary>
		public static bool IsOpened { get; private set; }

		/// <summary>
		/// 카드 목록 - Key( 카드 ObjectID ) Value( 카드 )
		/// </summary>
		public static Dictionary<long, CardItem> Map { get; private set; }

		/// <summary>
		/// 카드 도감 등급이 오른 카드( 같은 카드 중 가장 높은 등급으로 새로 들어온 카드, 팝업을 보이면 비움 )
		/// </summary>
		public static List<CardItem> GradeupList { get; private set; }

		#endregion

		#region Static Method

		///<summary>
		/// 저장소에 저장된 카드로 데이터 생성
		///</summary>
		public static void Open()
		{
			// 현재 상태 초기화
			Close();

			// 준비 상태 활성화
			IsOpened = true;

			// 데이터 준비
			Map = new Dictionary<long, CardItem>( Storage<long, Card>.Count );
			GradeupList = new List<CardItem>();

			var iter = Storage<long, Card>.First;
			while( null != iter )
			{
				var pair = iter.Value;
				iter = iter.Next;

				Map.Add( pair.Key, new CardItem( pair.Value ) );
			}
		}

		/// <summary>
		/// 데이터를 초기화
		/// </summary>
		public static void Close()
		{
			if( IsOpened )
			{
				IsOpened = false;

				Map = null;
				GradeupList = null;
			}
		}

		/// <summary>
		/// 카드 추가( 같은 카드를 그 등급 이상으로 갖고 있지 않으면 도감 등급이 오른 카드 )
		/// </summary>
		public static void AddCardList( CardItem[] items )
		{
			if( IsOpened )
			{
				foreach( var item in items )
				{
					if( false == Map.Values.Any( v => v.Card.cardCode == item.Card.cardCode && v.Card.grade >= item.Card.grade ) )
					{
						GradeupList.Add( item );
					}
					Map[ item.Card.objectID ] = item;
				}
			}
		}

		/// <summary>
		/// 같은 아티스트의 장착 카드보다 능력치가 높은지( 장착 카드가 없으면 true )
		/// </summary>
		public static bool IsBetterCard( CardItem item )
		{
			if( IsOpened )
			{
				var equipped = Map.Values.FirstOrDefault( v => v.Card.equip && v.Card.ArtistCode == item.Card.ArtistCode );
				return null == equipped || equipped.StatSummary < item.StatSummary;
			}
			return false;
		}

		/// <summary>
		/// 여러 카드 장착( 같은 아티스트의 장착 카드는 해제, 다른 장착 카드는 유지 )
		/// </summary>
		public static void MulitEquip( CardItem[] items, Action<API_RESULT> callback )
		{
			var equipList = Map.Values.Where( v => v.Card.equip && false == items.Any( item => item.Card.ArtistCode == v.Card.ArtistCode ) ).Concat( items ).ToArray();
			CardInventory.multiEquip( handle =>
			{
				if( handle.isSucceed )
				{
					foreach( var v in Map.Values )
					{
						v.Card.equip = equipList.Contains( v );
					}
					if( null != callback ) callback( API_RESULT.Ok );
				}
				else if( null != callback )
				{
					callback( API_RESULT.Except );
				}
			}, equipList.Select( v => v.Card.objectID ).ToArray() );
		}

		#endregion

		#region Class

		/// <summary>
		/// 인벤토리의 카드
		/// </summary>
		public class CardItem
		{
			/// <summary>
			/// 생성자
			/// </summary>
			/// <param name="card">카드</param>
			public CardItem( Card card )
			{
				Card = card;
			}

			/// <summary>
			/// 카드
			/// </summary>
			public Card Card { get; private set; }

			/// <summary>
			/// 새로 얻은 카드인지
			/// </summary>
			public bool IsNew { get; set; }

			/// <summary>
			/// 능력치 합계
			/// </summary>
			public int StatSummary
			{
				get { return Card.stats.Sum(); }
			}

			/// <summary>
			/// 큰 이미지 다운로드 경로를 목록에 추가( URL 이 없으면 제외 )
			/// </summary>
			public void ExtractLargeImagePath( List<DownloadPath> list )
			{
				var path = AssetPathControl.ToImagePath( Card.largeImage, AssetPathControl.PATH_FOLDER_IMAGE_CARD, Card.cardCode.ToString() );
				if( null != path )
				{
					list.Add( path );
				}
			}
		}

		#endregion
	}
}
