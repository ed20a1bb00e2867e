using System.Collections.Generic;

using Ext.Collection.AntiGC;
using Ext.String;
using UnityEngine;

using com.quaretra.project.app.control.contents.model;
using com.quaretra.project.app.util;
using com.quaretra.project.client.model.asset;
using com.quaretra.project.client.storage;

namespace com.quaretra.project.app.control.contents
{
	/// <summary>
	/// 감사의 재출석 테이블
	/// </summary>
	public class ComebackAttendanceControl
	{
		#region Constant

		private const string CLASSNAME = "ComebackAttendanceControl";

		#endregion

		#region Static Property

		/// <summary>
		/// 데이터 준비 여부
		/// </summary>
		public static bool IsOpened { get; private set; }

		/// <summary>
		/// 감사의 재출석 테이블 - Key( 코드 ), Item( 재출석 정보 )
		/// </summary>
		public static Dictionary<short, Data> Map { get; private set; }

		#endregion

		#region Static Method

		///<summary>
		/// 저장소에 저장된 데이터로 데이터 생성
		///</summary>
		public static void Open()
		{
			// 현재 상태 초기화
			Close();

			// 준비 상태 활성화
			IsOpened = true;

			// 데이터 준비
			Map = new Dictionary<short, Data>( Storage<short, ComebackAttendanceData>.Count );

			// Each row becomes one Data, whose constructor keeps only the valid reward slots.
			var iter = Storage<short, ComebackAttendanceData>.First;
			while( null != iter )
			{
				var pair = iter.Value;
				iter = iter.Next;

				var data = new Data( pair.Value );
				// A duplicate storage key throws here while IsOpened is already true.
				Map.Add( pair.Key, data );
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
			}
		}

		/// <summary>
		/// 검색
		/// </summary>
		public static Data Find( short code )
		{
			// Map is read only while open, because Close leaves it null.
			if( true == IsOpened && true == Map.TryGetValue( code, out var model ) )
			{
				return model;
			}
			return null;
		}

		#endregion

		#region Class

		/// <summary>
		/// 정보
		/// </summary>
		public class Data
		{
			#region Field, Property

			/// <summary>
			/// 원본 데이터
			/// </summary>
			private ComebackAttendanceData model;

			/// <summary>
			/// 패키지 아이템 정보
			/// </summary>
			public List<PackageItem> Item { get; private set; }

			#endregion

			#region Constructor

			/// <summary>
			/// 생성자
			/// </summary>
			/// <param name="model">원본 데이터</param>
			public Data( ComebackAttendanceData model )
			{
				this.model = model;
				this.Item = new List<PackageItem>();

				// There are seven fixed reward slots per row. Invalid slots are dropped, so Item
				// can hold anywhere from 0 to 7 entries, in slot order.
				AddItem( this.model.iconType1, this.model.icon1, this.model.quantity1, this.model.localeName1 );
				AddItem( this.model.iconType2, this.model.icon2, this.model.quantity2, this.model.localeName2 );
				AddItem( this.model.iconType3, this.model.icon3, this.model.quantity3, this.model.localeName3 );
				AddItem( this.model.iconType4, this.model.icon4, this.model.quantity4, this.model.localeName4 );
				AddItem( this.model.iconType5, this.model.icon5, this.model.quantity5, this.model.localeName5 );
				AddItem( this.model.iconType6, this.model.icon6, this.model.quantity6, this.model.localeName6 );
				AddItem( this.model.iconType7, this.model.icon7, this.model.quantity7, this.model.localeName7 );
			}

			#endregion

			#region Function

			/// <summary>
			/// data 에 아이템을 추가한다.
			/// </summary>
			private void AddItem( short? iconType, short? icon, int? quantity, int localeName )
			{
				var packageItem = new PackageItem( iconType, icon, quantity, localeName );

				// PackageItem decides validity. Items that are not valid never reach the list.
				if( true == packageItem.IsValid )
				{
					this.Item.Add( packageItem );
				}
			}
			#endregion
		}

		#endregion
	}
}
