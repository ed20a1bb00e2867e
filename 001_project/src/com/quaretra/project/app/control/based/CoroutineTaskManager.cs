using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace com.quaretra.project.app.control.based
{
	/// <summary>
	/// 코루틴 작업 관리( 매 프레임 각 작업을 한 단계씩 진행 )
	/// </summary>
	public static class CoroutineTaskManager
	{
		#region Static Field

		/// <summary>
		/// 진행 중인 작업
		/// </summary>
		private static readonly List<IEnumerator> tasks = new List<IEnumerator>();

		/// <summary>
		/// 작업을 진행하는 오브젝트
		/// </summary>
		private static Runner runner;

		#endregion

		#region Static Method

		/// <summary>
		/// 작업 추가( 다음 프레임부터 진행 )
		/// </summary>
		public static void AddTask( IEnumerator task )
		{
			if( null == runner )
			{
				var go = new GameObject( "CoroutineTaskManager" );
				Object.DontDestroyOnLoad( go );
				runner = go.AddComponent<Runner>();
			}
			tasks.Add( task );
		}

		#endregion

		#region Class

		/// <summary>
		/// 매 프레임 작업을 진행하고 끝난 작업은 제외
		/// </summary>
		private class Runner : MonoBehaviour
		{
			private void Update()
			{
				foreach( var task in tasks.ToArray() )
				{
					if( false == task.MoveNext() )
					{
						tasks.Remove( task );
					}
				}
			}
		}

		#endregion
	}
}
