using System;
using System.Collections.Generic;
using Ext.String;
using static Ext.Unity3D.Cdn.WWWFile;
using UnityEngine;

using com.quaretra.project.app.util;
using com.quaretra.project.client.model.asset;
using com.quaretra.project.client.storage;
using com.quaretra.project.client.model.type;
using Ext.Collection.AntiGC;

namespace com.quaretra.project.app.control.contents
{
	/// <summary>
	/// 현금 구매 이벤트 테이블
	/// </summary>
	public class CashPurchaseEventDataControl
	{
		#region Constant

		private const string CLASSNAME = "CashPurchaseEventDataControl";

		#endregion

		#region Static Property

		/// <summary>
		/// 데이터 준비 여부
		/// </summary>
		public static bool IsOpened { get; private set; }

		/// <summary>
		/// 현금 구매 이벤트 테이블 - Key( 이벤트 Code ), Item( 이벤트 정보 )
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
			Map = new Dictionary<short, Data>(Storage<short, CashPurchaseEventData>.Count);

			// Every storage row becomes a Data. Building each Data also registers its product
			// image for download.
			var iter = Storage<short, CashPurchaseEventData>.First;
			while (null != iter)
			{
				var pair = iter.Value;
				iter = iter.Next;

				var data = new Data(pair.Value);
				Map.Add(pair.Key, data);
			}

		}

		/// <summary>
		/// 테이블을 초기화
		/// </summary>
		public static void Close()
		{
			if (IsOpened)
			{
				IsOpened = false;

				Map = null;
			}
		}

		/// <summary>
		/// 접근자
		/// </summary>
		public static Data GetData(short code)
		{
			if (IsOpened)
			{
				// Codes of zero or below always return null, even if such a key is stored.
				if (0 < code)
				{
					if (Map.TryGetValue(code, out var model))
					{
						return model;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// 다이아 아이템 코드로 이벤트 데이터를 조회한다.
		/// </summary>
		/// <param name="diamondCode"> 다이아몬드 스토어 코드</param>
		public static Data[] GetDataWithDiamondCode(short diamondCode)
		{
			if (IsOpened)
			{
				// Unlike GetData, this lookup accepts zero. It returns an empty array when nothing
				// matches, and null only when the table is closed or the code is negative.
				if (0 <= diamondCode)
				{
					List<Data> datas = new List<Data>();
					// The loop scans every event, which costs O(n) per call. An exception from a
					// single entry is logged and that entry is skipped.
					foreach (var pair in Map)
					{
						try
						{
							if (pair.Value.DiamondStoreCode == diamondCode)
							{
								datas.Add(pair.Value);
							}
						}
						catch (Exception exception)
						{
							Debug.LogWarning( exception );
						}
					}

					return datas.ToArray();
				}
			}
			return null;
		}

		#endregion

		#region Class

		/// <summary>
		/// 이벤트 정보
		/// </summary>
		public class Data
		{
			/// <summary>
			/// 원본 데이터
			/// </summary>
			private CashPurchaseEventData model;

			/// <summary>
			/// 이벤트 이미지
			/// </summary>
			private DownloadPath productImagePath;

			/// <summary>
			/// 생성자
			/// </summary>
			/// <param name="model">원본 데이터</param>
			public Data(CashPurchaseEventData model)
			{
				this.model = model;
				// PaymentCount starts at 0 and is filled in later from game data. Until then,
				// IsValid compares only against BuyCount.
				this.PaymentCount = 0;

				// 상품 이미지 경로
				AssetControl.AddDownloadPath( ProductImagePath );
			}

			/// <summary>
			/// 코드
			/// </summary>
			public short Code
			{
				get { return model.code; }
			}

			/// <summary>
			/// 결제유형( 선물상자(G) 다이아몬드(D) 포인트(P) )
			/// </summary>
			public ItemCategory PaymentType
			{
				get { return model.paymentCategory; }
			}

			/// <summary>
			/// 대체 가능한 상품 코드(다이아몬드 스토어 코드)
			/// </summary>
			public short DiamondStoreCode
			{
				get { return model.diamondStoreCode; }
			}

			/// <summary>
			/// 구매 가능 횟수
			/// </summary>
			public short BuyCount
			{
				get { return model.buyCount; }
			}

			/// <summary>
			/// 이벤트 메인 이미지
			/// </summary>
			public DownloadPath ProductImagePath
			{
				get
				{
					// The path is built on first access and then cached. The constructor's
					// AddDownloadPath call creates it.
					if (null == productImagePath)
					{
						productImagePath = AssetPathControl.ToImagePath( model.productImage, AssetPathControl.PATH_FOLDER_IMAGE_CASH_PURCHASE_EVENT, Code.ToString() );
					}
					return productImagePath;
				}
			}

			/// <summary>
			/// 결제 횟수(게임 데이터)
			/// </summary>
			public int PaymentCount { get; set; }

			/// <summary>
			/// 기간 정보
			/// </summary>
			public Term DisplayTerm
			{
				get { return TypeUtility.ToTerm(model, 5, -60); }
			}

			/// <summary>
			/// 구매 할 수 있는지 체크하는 함수
			/// </summary>
			/// <returns>true(구매 가능), false(구매 불가능)</returns>
			public bool IsValid(DateTime time)
			{
				// Both conditions must hold: the time falls inside the display term, and the
				// purchases made are fewer than the limit. A BuyCount of 0 or less never allows a
				// purchase.
				return DisplayTerm.Contains(time) && PaymentCount < BuyCount;
			}

		}

		#endregion
	}
}
