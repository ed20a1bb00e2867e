/*
 * Turns each stored CardIntensifyData row into a lookup of success rate and price for every grade
 * and level, and answers lookups on it. Open resets state, then walks storage and keys each row's
 * code to an inner map of 30 Items numbered 0 to 29. The numbering follows GetCode: C1 to C5, B1
 * to B5, A1 to A5, S1 to S5, then R1 to R10. Every Find overload returns null while closed, and
 * the grade/level overloads first turn each pair into that same code through GetCode. Open copies
 * only the rows present in storage at the moment it runs.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using com.quaretra.project.app.util;
using com.quaretra.project.client.model.asset;
using com.quaretra.project.client.model.type;
using com.quaretra.project.client.storage;

namespace com.quaretra.project.app.control.contents
{
	/// <summary>
	/// 카드 강화 테이블
	/// </summary>
	public class CardIntensifyControl
	{
		#region Constant

		private const string CLASSNAME = "CardIntensifyControl";

		#endregion

		#region Static Property

		/// <summary>
		/// 데이터 준비 여부
		/// </summary>
		public static bool IsOpened { get; private set; }

		/// <summary>
		/// 카드 강화 테이블 - Key( 등급 + 레벨 Code, 강화 카드 Index ) Value( 카드 강화 정보 )
		/// </summary>
		public static Dictionary<short, Dictionary<short, Item>> Map { get; private set; }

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
			Map = new Dictionary<short, Dictionary<short, Item>>( Storage<short, CardIntensifyData>.Count );

			// Walks storage's linked entries; iter is advanced before the row is used, so the loop
			// ends once Next is null.
			var iter = Storage<short, CardIntensifyData>.First;
			while( null != iter )
			{
				var pair = iter.Value;
				iter = iter.Next;

				// A fresh inner map per row; its keys must line up with GetCode, e.g. B3 gives 7,
				// so data.B3 and data.B3Price sit at key 7.
				var helpMap = new Dictionary<short, Item>();
				var data = pair.Value;

				helpMap.Add(  0, new Item( data.C1 , data.C1Price  ) );
				helpMap.Add(  1, new Item( data.C2 , data.C2Price  ) );
				helpMap.Add(  2, new Item( data.C3 , data.C3Price  ) );
				helpMap.Add(  3, new Item( data.C4 , data.C4Price  ) );
				helpMap.Add(  4, new Item( data.C5 , data.C5Price  ) );
				helpMap.Add(  5, new Item( data.B1 , data.B1Price  ) );
				helpMap.Add(  6, new Item( data.B2 , data.B2Price  ) );
				helpMap.Add(  7, new Item( data.B3 , data.B3Price  ) );
				helpMap.Add(  8, new Item( data.B4 , data.B4Price  ) );
				helpMap.Add(  9, new Item( data.B5 , data.B5Price  ) );
				helpMap.Add( 10, new Item( data.A1 , data.A1Price  ) );
				helpMap.Add( 11, new Item( data.A2 , data.A2Price  ) );
				helpMap.Add( 12, new Item( data.A3 , data.A3Price  ) );
				helpMap.Add( 13, new Item( data.A4 , data.A4Price  ) );
				helpMap.Add( 14, new Item( data.A5 , data.A5Price  ) );
				helpMap.Add( 15, new Item( data.S1 , data.S1Price  ) );
				helpMap.Add( 16, new Item( data.S2 , data.S2Price  ) );
				helpMap.Add( 17, new Item( data.S3 , data.S3Price  ) );
				helpMap.Add( 18, new Item( data.S4 , data.S4Price  ) );
				helpMap.Add( 19, new Item( data.S5 , data.S5Price  ) );
				helpMap.Add( 20, new Item( data.R1 , data.R1Price  ) );
				helpMap.Add( 21, new Item( data.R2 , data.R2Price  ) );
				helpMap.Add( 22, new Item( data.R3 , data.R3Price  ) );
				helpMap.Add( 23, new Item( data.R4 , data.R4Price  ) );
				helpMap.Add( 24, new Item( data.R5 , data.R5Price  ) );
				helpMap.Add( 25, new Item( data.R6 , data.R6Price  ) );
				helpMap.Add( 26, new Item( data.R7 , data.R7Price  ) );
				helpMap.Add( 27, new Item( data.R8 , data.R8Price  ) );
				helpMap.Add( 28, new Item( data.R9 , data.R9Price  ) );
				helpMap.Add( 29, new Item( data.R10, data.R10Price ) );

				// Dictionary.Add throws on a key already present, which would stop the loop with
				// IsOpened already true and the map only partly built.
				Map.Add( pair.Key, helpMap );
			}
		}

		/// <summary>
		/// 데이터를 초기화
		/// </summary>
		public static void Close()
		{
			// Only resets when open, so repeated calls, including the one inside Open, do nothing
			// extra.
			if( IsOpened )
			{
				IsOpened = false;

				Map = null;
			}
		}

		/// <summary>
		/// 검색
		/// </summary>
		public static Dictionary<short, Item> Find( short code )
		{
			// IsOpened is tested first, so Map is never dereferenced while null; an unknown code
			// also yields null rather than an exception.
			if( IsOpened && Map.TryGetValue( code, out var map ) )
			{
				return map;
			}
			return null;
		}

		/// <summary>
		/// 검색
		/// </summary>
		public static Item Find( short code, short subCode )
		{
			if( IsOpened )
			{
				// The outer code picks the row, and subCode is the inner index from 0 to 29.
				var map = CardIntensifyControl.Find( code );

				if( null != map && map.TryGetValue( subCode, out var item ) )
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// 검색
		/// </summary>
		public static Dictionary<short, Item> Find( CardGrade grade, short level )
		{
			if( IsOpened )
			{
				var code = CardIntensifyControl.GetCode( grade, level );
				// -1 is GetCode's marker for a grade and level pair it does not know.
				if( -1 != code )
				{
					return CardIntensifyControl.Find( code );
				}
			}
			return null;
		}

		/// <summary>
		/// 검색
		/// </summary>
		public static Item Find( CardGrade grade, short level, CardGrade subGrade, short subLevel )
		{
			if( IsOpened )
			{
				var code = CardIntensifyControl.GetCode( grade, level );
				if( -1 != code )
				{
					// Both pairs must map to a code, otherwise the result is null.
					var subCode = CardIntensifyControl.GetCode( subGrade, subLevel );
					if( -1 != subCode )
					{
						return CardIntensifyControl.Find( code, subCode );
					}
				}
			}
			return null;
		}

		/// <summary>
		/// 등급과 레벨을 이용해 강화 정보 코드 변환
		/// </summary>
		public static short GetCode( CardGrade grade, short level )
		{
			// The key is the enum's text followed by the level, e.g. grade R with level 10 gives
			// "R10" and returns 29. C to S only accept levels 1 to 5, so "C6" falls through.
			switch( string.Format( "{0}{1}", grade, level ) )
			{
				case "C1": return 0;
				case "C2": return 1;
				case "C3": return 2;
				case "C4": return 3;
				case "C5": return 4;

				case "B1": return  5;
				case "B2": return  6;
				case "B3": return  7;
				case "B4": return  8;
				case "B5": return  9;

				case "A1": return 10;
				case "A2": return 11;
				case "A3": return 12;
				case "A4": return 13;
				case "A5": return 14;

				case "S1": return 15;
				case "S2": return 16;
				case "S3": return 17;
				case "S4": return 18;
				case "S5": return 19;

				case "R1" : return 20;
				case "R2" : return 21;
				case "R3" : return 22;
				case "R4" : return 23;
				case "R5" : return 24;
				case "R6" : return 25;
				case "R7" : return 26;
				case "R8" : return 27;
				case "R9" : return 28;
				case "R10": return 29;
			}
			// Any other combination, including level 0, negative levels or other grade names,
			// lands here.
			return -1;
		}

		#endregion

		#region Class

		/// <summary>
		/// 강화 정보
		/// </summary>
		public class Item
		{
			/// <summary>
			/// Rate and price are stored as given, with no range check.
			/// </summary>
			public Item( double rate, int price )
			{
				this.Rate  = rate;
				this.Price = price;
			}

			/// <summary>
			/// 성공 확률
			/// </summary>
			public double Rate { get; set; }

			/// <summary>
			/// 강화 비용
			/// </summary>
			public int Price { get; set; }
		}

		#endregion
	}
}
