/*
 * Holds a fixed list of six guide node types, built once by the static constructor on first use:
 * LogicGuideNode_1, then NewLogicGuideNode_2 through NewLogicGuideNode_6, in that order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Guide.LogicGuideNode
{
	public static class LogicGuideNodeRegisterInfo
	{
		public static List<Type> LogicGuideNodeClsNameList { get; }
		static LogicGuideNodeRegisterInfo()
		{
			var list = new List<Type>();
			list.Add(typeof(LogicGuideNode_1));
			list.Add(typeof(NewLogicGuideNode_2));
			list.Add(typeof(NewLogicGuideNode_3));
            list.Add(typeof(NewLogicGuideNode_4));
            list.Add(typeof(NewLogicGuideNode_5));
            list.Add(typeof(NewLogicGuideNode_6));
            LogicGuideNodeClsNameList = list;

		}
	}
}
