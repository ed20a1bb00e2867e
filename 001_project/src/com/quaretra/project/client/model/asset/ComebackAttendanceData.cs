/*
 * Master data for one comeback attendance reward, laid out as seven numbered slots. Each slot has
 * an icon type, an icon, a quantity and a locale name.
 */
namespace com.quaretra.project.client.model.asset
{
	/// <summary>
	/// 감사의 재출석 마스터 데이터( 보상 슬롯 7개 )
	/// </summary>
	public class ComebackAttendanceData
	{
		public short code { get; set; }

		/// <summary>
		/// Icon type, icon and quantity are nullable, so a slot may lack them. localeName is a
		/// plain int, so it is never null and is 0 if never set.
		/// </summary>
		public short? iconType1 { get; set; }
		public short? icon1 { get; set; }
		public int? quantity1 { get; set; }
		public int localeName1 { get; set; }

		public short? iconType2 { get; set; }
		public short? icon2 { get; set; }
		public int? quantity2 { get; set; }
		public int localeName2 { get; set; }

		public short? iconType3 { get; set; }
		public short? icon3 { get; set; }
		public int? quantity3 { get; set; }
		public int localeName3 { get; set; }

		public short? iconType4 { get; set; }
		public short? icon4 { get; set; }
		public int? quantity4 { get; set; }
		public int localeName4 { get; set; }

		public short? iconType5 { get; set; }
		public short? icon5 { get; set; }
		public int? quantity5 { get; set; }
		public int localeName5 { get; set; }

		public short? iconType6 { get; set; }
		public short? icon6 { get; set; }
		public int? quantity6 { get; set; }
		public int localeName6 { get; set; }

		public short? iconType7 { get; set; }
		public short? icon7 { get; set; }
		public int? quantity7 { get; set; }
		public int localeName7 { get; set; }
	}
}
