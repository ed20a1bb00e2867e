using System;

using com.quaretra.project.app.control.contents;
using com.quaretra.project.app.view.popup;
using com.quaretra.project.app.view.sub;

namespace com.quaretra.project.app.control
{
	/// <summary>
	/// 공용 팝업과 뷰 데이터
	/// </summary>
	public static class ViewControl
	{
		#region Static Method

		/// <summary>
		/// 카드 보관함이 가득 차 보상이 메시지함으로 갔다는 팝업
		/// </summary>
		public static void OpenInventoryFullPopup( Action callback )
		{
			Popup.Open( "Custom/Popup_Inventory_Full", new Popup.Params(), ( pop, btn ) => callback() );
		}

		/// <summary>
		/// 카드 도감 등급이 오른 카드가 있으면 팝업( 없으면 바로 콜백 )
		/// </summary>
		public static void OpenCardBookGradeupPopup( Action callback )
		{
			if( InventoryControl.IsOpened && 0 < InventoryControl.GradeupList.Count )
			{
				Popup.Open( "Custom/Popup_CardBook_Gradeup", new Popup.Params(), ( pop, btn ) =>
				{
					InventoryControl.GradeupList.Clear();
					callback();
				} );
			}
			else
			{
				callback();
			}
		}

		/// <summary>
		/// 카드 큰 이미지 뷰 데이터
		/// </summary>
		public static CardLargeView.Params GetLargeCardViewData( InventoryControl.CardItem card )
		{
			return new CardLargeView.Params() { item = card };
		}

		#endregion
	}
}
