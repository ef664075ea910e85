using System.Collections.Generic; 
using gStruct;

//상자에 대한 정보만 담아 놓을 것임.
public class Box{

	string BoxType;
	System.Random random = new System.Random();
	// 상자에 대한 정보 --  그룹 / value / 갯수
	Dictionary<string, List<gStruct.ProbabilityEx>> dropChanceList = new Dictionary<string, List<gStruct.ProbabilityEx>>();
	Dictionary<string, int> dropMaxRange = new Dictionary<string, int>();
	List<gStruct.ProbabilityEx> groupChanceList;
	public readonly int groupMax;
	

	/// <summary>
	/// For "UNIT" boxes, sEtc on the item record may hold groups as "code,weight/code,weight". With
	/// no groups every drop sits under key "0". Any other type keeps all drops and skips the bUse
	/// filter.
	/// </summary>
	public Box ( string boxCode, string type){

		//박스에 대한 정보를 저장
		// boxCode가 flags를 가지고 있는지 확인.
		if(type =="UNIT"){
			var boxInfo =  GameDataManager.Instance.BaseItemInfoList.Find(ob=>ob.sItemCode == boxCode);
			var flags = boxInfo.sEtc;

			// box에 flags가 없다면 -> 유닛 or 캐릭터로 묶인 바가 없는 경우.
			if( string.IsNullOrEmpty(flags) ){
				dropChanceList.Add("0", new List<ProbabilityEx>());
				var boxDropList = MonoSingleton<SLDatabase>.Instance.tbInventory.boxDropList[boxCode];
				var boxMax = 0;
				foreach (var box in boxDropList){
					var baseUnit = 
                                    MonoSingleton<SLDatabase>.Instance.tbUnit.baseUnitList.Find( ob => ob.sUnitNo == box.outputCode );
                    // Units whose base record has bUse false are left out of the ranges and add no
                    // weight, so they can never be picked.
                    if( !baseUnit.bUse )
                        continue;

					
					dropChanceList["0"].Add(
				            new ProbabilityEx { 
					                            sValue = box.outputCode, 
							            		StartRangeChance = boxMax,
							            		EndRangeChance = boxMax + box.dropChance }
											  );
					boxMax += box.dropChance;
				}
				dropMaxRange.Add("0", boxMax);

			}else{//box에 flags가 들어 있는 경우
				groupChanceList = new List<ProbabilityEx>();
				var sections = flags.Split( new[]{"/"}, System.StringSplitOptions.RemoveEmptyEntries);
				foreach( var each in sections){
					var keyValue  = each.Split( new[]{","}, System.StringSplitOptions.RemoveEmptyEntries);
					string groupCode = keyValue[0];
					// Each section needs both a code and an integer weight; a section missing the
					// comma throws on keyValue[1].
					int groupCutValue = int.Parse(keyValue[1]);

					// groupMax holds the running total of group weights and is used as the
					// exclusive upper bound when a group is drawn.
					groupChanceList.Add(new ProbabilityEx { sValue = groupCode, StartRangeChance = groupMax, EndRangeChance = groupMax + groupCutValue}	);
					groupMax += groupCutValue;
					//유닛 infos에서 해당 그룹의 정보만 찾아서 dropLists에 넣는다.
					var boxDropList = MonoSingleton<SLDatabase>.Instance.tbInventory.boxDropList[boxCode].FindAll( i =>MonoSingleton<SLDatabase>.Instance.tbUnit.baseUnitList.Find( ob => ob.sUnitNo == i.outputCode ).sUnitValue == groupCode);

					dropChanceList.Add(groupCode, new List<ProbabilityEx>());

					var boxMax = 0;
				//상자에서 나오는 목록에 따른 박스의 정보 리스트를 작성		
					foreach( var box in boxDropList ){

						var baseUnit = 
                                    MonoSingleton<SLDatabase>.Instance.tbUnit.baseUnitList.Find( ob => ob.sUnitNo == box.outputCode );
                        if( !baseUnit.bUse )
                            continue;

						dropChanceList[groupCode].Add(
					            new ProbabilityEx { 
						                            sValue = box.outputCode, 
								            		StartRangeChance = boxMax,
								            		EndRangeChance = boxMax + box.dropChance }
												  );

						boxMax += box.dropChance;
					}
					// 박스에서 남은 값의 총합을 기록
					dropMaxRange.Add(groupCode, boxMax);
					if( boxMax == 0 ){
						groupChanceList.RemoveAt(groupChanceList.Count - 1);
						groupMax -= groupCutValue;
					}
				}
			}
		}else{
			// 캐릭터 아이템인 경우 그룹화 된 바가 없는 상태
			dropChanceList.Add("0", new List<ProbabilityEx>());
			var boxDropList = MonoSingleton<SLDatabase>.Instance.tbInventory.boxDropList[boxCode];
			var boxMax = 0;
			foreach (var box in boxDropList){
				dropChanceList["0"].Add(
			            new ProbabilityEx { 
				                            sValue = box.outputCode, 
						            		StartRangeChance = boxMax,
						            		EndRangeChance = boxMax + box.dropChance }
										  );
				boxMax += box.dropChance;
			}
			dropMaxRange.Add("0", boxMax);
		}
		BoxType = type;
	}

	/// <summary>
	/// Draws pickCount results with replacement, so duplicates are possible. Grouped boxes roll the
	/// group first, then roll inside that group's own total.
	/// </summary>
	public List<string> Pickup(int pickCount){
		var pickResults = new List<string>();
		if(groupChanceList != null){
			for(var pick = 0; pick < pickCount; pick++){
				// 그룹을 뽑고...
				int pickGroupNum = random.Next(0, groupMax);

				string result = string.Empty;
                var findGroup = groupChanceList.Find( i=> i.StartRangeChance <= pickGroupNum && i.EndRangeChance > pickGroupNum);
				string pickGroupKey = findGroup.sValue;
				int endRange = dropMaxRange[pickGroupKey];
				// A group whose drops were all filtered out has a total of 0 and is taken out of
				// the group ranges when the box is built, so it is never drawn here.
				int selectNum = random.Next(0, endRange);
				var regists = dropChanceList[pickGroupKey].Find(i => i.StartRangeChance <= selectNum && i.EndRangeChance > selectNum);
           		result = regists.sValue;
				pickResults.Add(result);
			}
		}else{
			var singleKey = "0";
			var endRange =  dropMaxRange[singleKey];
			for(var pick = 0; pick < pickCount; pick++){
				int selectNum = random.Next(0, endRange);
				var pickValue = dropChanceList[singleKey].Find(i => i.StartRangeChance <= selectNum && i.EndRangeChance > selectNum).sValue;
				pickResults.Add(pickValue);
			}
		}
		return pickResults;
	}
}
