namespace com.quaretra.project.app.control.contents.model
{
	/// <summary>
	/// 패키지 아이템 정보
	/// </summary>
	public class PackageItem
	{
		#region Property

		/// <summary>
		/// 아이콘 타입
		/// </summary>
		public short? IconType { get; private set; }

		/// <summary>
		/// 아이콘
		/// </summary>
		public short? Icon { get; private set; }

		/// <summary>
		/// 수량
		/// </summary>
		public int? Quantity { get; private set; }

		/// <summary>
		/// 이름
		/// </summary>
		public int LocaleName { get; private set; }

		/// <summary>
		/// 유효성 체크( 아이콘과 1 이상의 수량이 있어야 함 )
		/// </summary>
		public bool IsValid
		{
			get { return IconType.HasValue && Icon.HasValue && Quantity.HasValue && 0 < Quantity.Value; }
		}

		#endregion

		#region Constructor

		public PackageItem( short? iconType, short? icon, int? quantity, int localeName )
		{
			this.IconType = iconType;
			this.Icon = icon;
			this.Quantity = quantity;
			this.LocaleName = localeName;
		}

		#endregion
	}
}
