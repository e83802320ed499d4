/*
 * Keeps one player profile alive across scenes. Awake loads the save file or starts a new profile,
 * and each scene load sets up either the menu scene "Bridge" or the battle scene "StartGame". A
 * battle reports back through EndLevel, which awards experience, money and stars, unlocks turrets
 * and saves. Worn clothes that are not yet owned wait in wearCart until ClothesBoughtCart makes
 * them owned or discardCartWear takes them off. Achievement levels are worked out on request from
 * player counters, and the whole state goes to and from one binary file.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using System.Linq;
using UnityEngine.UI;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.Purchasing;


public class PlayerController : MonoBehaviour {

		public Player localPlayer;

		/// <summary>
		/// Set by the first instance to wake; any later copy destroys itself in Awake, so callers
		/// reach the one holding the loaded profile.
		/// </summary>
		public static PlayerController Instance;

		[SerializeField]
		public bool[] turretIsResearched;

		[SerializeField]
		int currentLevel;

		/// <summary>
		/// Raised by the CurrentLevel setter; level 0 and level 666 never raise it.
		/// </summary>
		public int maxLevel;

		private int[] allPlanets;

		public Sprite gameBackground;

	[SerializeField]
	public TutorialsHandler TH;

	private LocalizationManager LM;

	[Header("Clothes")]
	[SerializeField]
	List<int> wearedClothes;

	[SerializeField]
	List<int> ownedClothes;

	MainMenuController mainMenuControllerScript;

	[SerializeField]
	GameState state;

	DailyTask tasksScript;

	JournalInfo journalInfoScript;

	
	public bool displayNewRank;

	bool changeWearFlag;
	//Нужно ли подгружать данные из csv
	public bool loadFromCSV;

	[SerializeField]
	Dictionary<int, int> LastReceivedAchives; //id achive, completness

	bool isVicotry;

	//check for levels end to prevent multiple runs of funcs
	public bool gameEnded;
	 
	//check for save to  prevent multiple runs of funcs
	bool alreadySaving;

	bool restart;
	private int startBalance = 1000;

	List<int> wearCart = new List<int>();

	List<BaseWear> allWears = new List<BaseWear>();

	//store info about player last turrets;
	//0 - machinegun level
	public int[] choosenTurets = new int[8];

	public int CurrentLevel {
		get { return currentLevel; }
		set {
			currentLevel = value;
			// The planet is the tens part of the level: level 37 gives 3.7, floored to planet 3. A
			// negative level such as -1 gives -0.1, floored to -1, which is not stored.
			int _planet = Mathf.FloorToInt(currentLevel / 10f);
			if (_planet != -1 && _planet < 20) localPlayer.lastFightPlanet = _planet;
			// Levels 0 and 666 are excluded, so maxLevel only tracks levels above 0 other than
			// 666.
			if (currentLevel > maxLevel && currentLevel > 0 && currentLevel != 666) maxLevel = currentLevel;
		}
	}

	public Sprite getBackground(int id){
		// Looks up a sprite at Resources/maps/<id>; Resources.Load returns null when none exists.
		return Resources.Load<Sprite> ("maps/" + id);
	}

	public List<int> WearedClothes {
		get {
			return wearedClothes;
		}
	}

	public MainMenuController MainMenuControllerScript {
		get {
			return mainMenuControllerScript;
		}
	}

	public GameState State {
		get {
			return state;
		}

		set {
			state = value;
		}
	}

	public List<BaseWear> AllWears {
		get {
			return allWears;
		}
	}

	public JournalInfo JournalInfoScript{
		get{
			// Fetched lazily, so callers before Awake still get the component.
			if (journalInfoScript == null) journalInfoScript = gameObject.GetComponent<JournalInfo>();
			return journalInfoScript;
		}
	}

	public bool premium{
		get; private set;
	}

	void Awake () {

		// Tutorials are loaded before the save is read because a new profile triggers the
		// "welcome" tutorial at once.
		if (Instance == null) {

			Instance = this;
			DontDestroyOnLoad (this);
			//подгрузка после загрузки сцены
			SceneManager.sceneLoaded += OnSceneLoaded;
			LM = LocalizationManager.instance;
			tasksScript = gameObject.GetComponent<DailyTask>();
			journalInfoScript = gameObject.GetComponent<JournalInfo>();
			TH.LoadTutorials();
			// No readable save: a new profile gets startBalance (1000) and its first daily tasks.
			if (!TryToLoadGame()){
				TH.TutorialReady("welcome");
				localPlayer.UpdateBalance(startBalance);
				gameObject.GetComponent<DailyTask>().InitTasks();
			}
			// Only the surviving instance subscribes to purchases, so each purchase reaches one
			// handler.
			PurchaseManager.OnPurchaseNonConsumable += onNonConsumablePurchase;
		} else {
			
			Destroy (gameObject);
			return;
		}

		// Reached only by the instance that was kept; the duplicate returned above.
		loadFromCSV = false;

		
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode){
		if(scene.name == "Bridge"){
			// The wear list is rebuilt on each menu load and cleared in battle, so price and
			// standard-item lookups work only while the menu scene is loaded.
			MakeListOfWear();
			UpdateBalanceDisplay();
			var canvas = GameObject.Find("Canvas");
			mainMenuControllerScript = canvas.GetComponent<MainMenuController>();
			SystemSelector _systemSel = canvas.GetComponent<SystemSelector>();
			if(_systemSel != null) allPlanets = _systemSel.ReturnAllPlanets();
			// After a battle the menu opens on screen 6, or screen 1 after level 666; any other
			// entry opens screen 0.
			if(State == GameState.Battle)
			{
				if(currentLevel == 666) mainMenuControllerScript.Init(1);
				else mainMenuControllerScript.Init(6);
			}
			else mainMenuControllerScript.Init(0);
			// A rank raised in the last battle shows its banner once the menu is up.
			if(displayNewRank) mainMenuControllerScript.DisplayNewRankLogo(ReturnRankName());
			displayNewRank = false;
			// The state is reset after the menu is set up, so the check above still sees Battle.
			State = GameState.Bridge;
		}
		else
		if(scene.name == "StartGame")
		{
			if(allWears.Count > 0) allWears.Clear();
			
			if(allPlanets != null)
			{	
				// Levels 0–199 map to planets 0–19 and use the planet list from the menu. A planet
				// above 20 (level 666 gives 66) uses map 666, and a negative one uses map 99. If
				// no SystemSelector was found, allPlanets stays null and the previous sprite is
				// reused.
				int _currentPlanet = Mathf.FloorToInt(currentLevel / 10f);
				if(_currentPlanet >= 0 && _currentPlanet < 20)
					gameBackground = getBackground(allPlanets[_currentPlanet]);
				
				if(_currentPlanet > 20) gameBackground = getBackground(666);
				if(_currentPlanet < 0) gameBackground = getBackground(99);
			}
			var backgroundObj = GameObject.Find("BacgroundImage");
			Image _bck = backgroundObj.GetComponent<Image>();
			_bck.sprite = gameBackground;
			// With no menu controller in battle, UpdateBalanceDisplay and NewLevel skip their menu
			// updates.
			mainMenuControllerScript = null;
		}

	}

	void DestroyWearsArray(){
		if(allWears.Count > 0){
			for(int i = 0; i < allWears.Count; i++){
				Destroy(allWears[i]);
			}
			allWears.Clear();
		}
	}

	void MakeListOfWear(){
		// Every asset under Resources/Wear must be a GameObject or Cast throws. Prefabs without a
		// BaseWear are skipped.
		GameObject[] wearPrefabs = Resources.LoadAll("Wear").Cast<GameObject>().ToArray();
		foreach (var item in wearPrefabs)
		{
			BaseWear _curWear = item.GetComponent<BaseWear>();
			if(_curWear != null) {
				allWears.Add(_curWear) ;
			}
		}
	}

	void Start () {
	}
	
	
	void Update () {
		
	}

	/// <summary>
	/// Only withdrawals are checked. With balance 300, -500 would leave -200, so it is refused and
	/// false is returned with the balance unchanged. -300 leaves 0 and is applied. Positive amounts
	/// are applied without a check.
	/// </summary>
	public bool ReturnBalanceChange(int moneyToAdd) {
		bool _canBeTaken = true;
		int _balance = localPlayer.Balance;
		if (moneyToAdd < 0) 
			if((_balance + moneyToAdd) < 0) _canBeTaken = false;
		if(_canBeTaken)localPlayer.UpdateBalance(moneyToAdd);
		return _canBeTaken;
	}

	public bool PlayerBoughtTurretUpgrade(int _id){

		// An upgrade already researched returns false and sends no event.
		if(turretIsResearched[_id]) return false;
		turretIsResearched[_id] = true;
		// Trace for id 23: slot 23/10-1 = 1. If choosenTurets[1] is 2, then (2-1)%4 = 1 <= (2-1)%4
		// = 1, so the slot becomes 3. If it is 3, then 2 <= 1 fails and the slot is kept.
		if((choosenTurets[_id / 10 - 1] - 1) % 4 <= (_id / 10 - 1) % 4)
			choosenTurets[_id / 10 - 1] = _id % 10;
		string _eventName = "new_turret";
		var _turretDict = new Dictionary<string, System.Object>();
		_turretDict.Add("player_level", localPlayer.rank);
		_turretDict.Add("current_level", maxLevel);
		_turretDict.Add("turret_id", _id);
		_turretDict.Add("current_balance", localPlayer.Balance);
		_turretDict.Add("alltime_balance", localPlayer.totalCollectedCrystals);
		AnalEvents.SendEvent(_eventName, _turretDict);
		return true;
	}

	/// <summary>
	/// Balance text and achievement checks are updated only while the menu is loaded.
	/// </summary>
	public void UpdateBalanceDisplay() {
		//Запуск только в основном меню
		if(State == GameState.Bridge && mainMenuControllerScript != null){
			MainMenuControllerScript.BalanceToDisplay = localPlayer.Balance;
			mainMenuControllerScript.CheckForNewAchieve();
		}
	}

	/// <summary>
	/// Adds the price of each cart id found in allWears. A cart of {5, 7} priced 100 and 250 gives
	/// 350. Ids with no match add nothing, which is the case while allWears is empty in battle.
	/// </summary>
	public int getWearCartSumm(){
		int _sum = 0;
		for(int i = 0; i < wearCart.Count; i++){
			for(int j = 0; j < allWears.Count; j++){
				if(wearCart[i] == allWears[j].wearID) _sum += allWears[j].price;
			}
		}
		return _sum;
	}

	//Ответ - куплена ли одежда? (не дефолтная)
	public bool ReturnOwnedWearInfo(int _id){
		bool _owned = false;
		for(int i = 0; i < ownedClothes.Count; i++){
			if((_id == ownedClothes[i])){
				_owned = true;
				break;
			}		
		}
		return _owned;
	}

	public bool IsItWeared(int _idToWear) {
		bool found = false;
		if(wearedClothes.Count == 0) return found;
		for (int i = 0; i < wearedClothes.Count; i++) {
			if (_idToWear == wearedClothes[i]) {
				found = true;
				break;
			}
		}
		return found;
	}

	//возвращает количество предметов одежды для обозначения суммы
	public int ClothesBoughtCart() {
		int itemCount = wearCart.Count;
		// The count is taken before the cart is cleared. Each item becomes owned and sends its own
		// analytics event.
		if(wearCart.Count > 0)
			wearCart.ForEach(x => 
			{
				ownedClothes.Add(x);
				string _eventName = "clothes_bought";
				var _clothesDict = new Dictionary<string, System.Object>();
				_clothesDict.Add("wear_id", x);
				_clothesDict.Add("player_level", localPlayer.rank);
				_clothesDict.Add("current_balance", localPlayer.Balance);
				_clothesDict.Add("alltime_balance", localPlayer.totalCollectedCrystals);
				AnalEvents.SendEvent(_eventName, _clothesDict);
			});
		wearCart.Clear();
		return itemCount;
	}

	public void ClothesBought(int _id){
			ownedClothes.Add(_id);
	}

	//remove
	public void discardCartWear() {
		if (wearCart.Count > 0) {
			
			wearCart.ForEach(x => 
			{
				wearedClothes.Remove(x);
			});
			wearCart.Clear();
		}
	}

	/// <summary>
	/// Only an item that is unowned, not in the cart and not a standard wear goes to the cart; it
	/// is worn either way. The ChangeWear task counts on a later add, once a cart, owned or
	/// standard item has been taken off.
	/// </summary>
	public void PlayerWearedSomeColthes(int _id, bool _toAdd) {
		if(_toAdd) {
			//Добавляем в корзину если еще не купили и не носили
			if(wearCart.FindIndex(x => x == _id) == -1 && ownedClothes.FindIndex(x => x == _id) == -1 &&
											allWears.FindIndex(x => (x.wearID == _id && x.standard == true)) == -1){
				wearCart.Add(_id);
			}
			wearedClothes.Add(_id);
			if (changeWearFlag) {
				
				DailyTask.Instance.TaskActionDone(TaskAction.ChangeWear, 0, 1);
			}
		}
		else{
			if(wearCart.FindIndex(x => x == _id) == -1 && ownedClothes.FindIndex(x => x == _id) == -1 &&
											allWears.FindIndex(x => (x.wearID == _id && x.standard == true)) == -1){
				//убрали предмет и он не окажется в корзине
			}
			else
				changeWearFlag = true; //Переодели хоть один предмет
			// List.Remove drops the first match only, so a duplicated id stays worn once.
			wearedClothes.Remove(_id);
			wearCart.Remove(_id);
		}
	}

	public Achievement IsNewAchieveReceived(){
		Achievement _result = null;
		// LastReceivedAchives maps an achievement index to the last level that was announced (none
		// counts as 0). An achievement is announced when its level differs from that one. The
		// first achievement found returns at once, so a single call reports at most one.
		if(LastReceivedAchives == null) LastReceivedAchives = new Dictionary<int, int>();
		Achievement[] achievs = gameObject.GetComponent<AchievementsInfo>().Achievements;
		int achievLenght = achievs.Length;
		int _currentAchieve = 0;

		for (int i = 0; i < achievLenght; i++){
			int _result_level = 0; //just load achieves
			_currentAchieve = ReturnAchieveProgress(achievs[i].ID);
			// levelCount holds three rising thresholds. With {10, 50, 100}, progress 60 gives
			// level 2, and progress 5 gives 0, which is never announced.
			if (_currentAchieve >= achievs[i].levelCount[2])
				_result_level = 3;
			else if(_currentAchieve >= achievs[i].levelCount[1])
				_result_level = 2;
			else if (_currentAchieve >= achievs[i].levelCount[0])
				_result_level = 1;
			int _lastResult = 0;
		
		// TryGetValue leaves 0 when nothing was announced yet, so any first level of 1–3 counts as
		// new.
		LastReceivedAchives.TryGetValue(i, out _lastResult);
		if(_result_level > 0){
			if(_lastResult != _result_level)
			{
				
				_result = achievs[i];
				LastReceivedAchives[i] = _result_level;
				
				return _result;
			
			}
			
		}
		}
		return _result;
	}

	public Dictionary<Achieve, int> AchievementsLevel() {
		// Reads achievements through the menu controller, so it needs the Bridge scene. A repeated
		// ID would make Add throw.
		Achievement[] achievs = mainMenuControllerScript.AI.Achievements;
		Dictionary<Achieve, int> result = new Dictionary<Achieve, int>();

		foreach (var ach in achievs) {
			int _result_level = 0;
			int _currentAchieve = ReturnAchieveProgress(ach.ID);
			if (_currentAchieve >= ach.levelCount[0])
				_result_level = 1;
			if (_currentAchieve >= ach.levelCount[1])
				_result_level = 2;
			if (_currentAchieve >= ach.levelCount[2])
				_result_level = 3;
			result.Add(ach.ID, _result_level);
		}
		return result;
	}

	public int ReturnAchieveProgress(Achieve ach) {
		int _result = 0;
		switch (ach) {
			case Achieve.DestroyEnemies:
					_result = localPlayer.destroyedEnemies;
					break;
			case Achieve.TurretMaxUpgrade:
					_result = ReturnAnyTurretmaxUpgrade();
					break;
			case Achieve.SpeedUp:
					_result = (int) localPlayer.speedUpTime;
					break;
			case Achieve.PlayerRank:
					_result = localPlayer.rank;
					break;
			case Achieve.LevelsBeaten:
					_result = PlanetsBeaten();
					break;
			case Achieve.CollectedStars:
					_result = ReturnCollectedStars();
					break;
			case Achieve.CollectedEnergy:
					_result = localPlayer.totalCollectedEnergy;
					break;
			case Achieve.GunsBuilt:
					_result = localPlayer.machineguns;
					break;
			case Achieve.ClothesBought:
					_result = ReturnBoughtClothesAmount();
					break;
			case Achieve.PsychoBuilt:
					_result = localPlayer.psycho;
					break;
			case Achieve.CollectedCrystals:
					_result = localPlayer.totalCollectedCrystals;
					break;
			case Achieve.TurretsDigged:
					_result = localPlayer.diggedTurrets;
					break;
			case Achieve.RocketsBuilt:
					_result = localPlayer.rockets;
					break;
			// GetTop has no local counter and reports 0.
			case Achieve.GetTop:
					break;
			case Achieve.SlowerBuilt:
					_result = localPlayer.slowers;
					break;
			case Achieve.ElectroBuilt:
					_result = localPlayer.electro;
					break;
			case Achieve.PVOBuilt:
					_result = localPlayer.AA;
					break;
			case Achieve.GeneratorsBuilt:
					_result = localPlayer.generator;
					break;
			case Achieve.WavesSurvived:
					_result = localPlayer.expInSurvival;
					break;

			default:
					_result = 0;
					break;
		}
		return _result;
	}

	public int ReturnCollectedStars(){
		int _res = 0;
		for(int i = 0; i < localPlayer.levelEndStars.Length; i++){
			_res += localPlayer.levelEndStars[i];
		}
		return _res;
	}

	/// <summary>
	/// Each achievement scores 2^level − 1: level 0 scores 0, 1 scores 1, 2 scores 3 and 3 scores
	/// 7. Levels 3, 1 and 0 total 8.
	/// </summary>
	public int GetAchieveScore() {
		int _result = 0;
		var _achieve = AchievementsLevel();
		foreach (var item in _achieve)
		{
			_result += (int)Mathf.Pow(2, item.Value) - 1;
		}
		return _result;
	}

	/// <summary>
	/// Counts levels with stars from level 0 up to the first level with none, then divides by 10.
	/// Stars on levels 0–24 with none on 25 give 25/10 = 2 planets.
	/// </summary>
	int PlanetsBeaten(){
		int _result = 0;
		for(int i = 0; i < localPlayer.levelEndStars.Length; i++){
			if(localPlayer.levelEndStars[i] > 0) _result++;
			else break;
		}
		return _result / 10;
	}

	int ReturnBoughtClothesAmount(){
		int _res = 0;
		for (int i = 0; i < ownedClothes.Count; i++)
		{
			if(!IsStandard(ownedClothes[i])) _res++;
		}
		return _res;
	}

	/// <summary>
	/// An id missing from allWears counts as not standard, so with an empty wear list every owned
	/// id counts as bought.
	/// </summary>
	bool IsStandard(int _id){
		 for(int i = 0; i < allWears.Count; i++){
			 if(allWears[i].wearID == _id) return allWears[i].standard;
		 }
		return false;
	}

	//Изначальная задумка - узнать какая башня прокачана до максимума
	int ReturnAnyTurretmaxUpgrade(){
		int _res = 0;
		for (int i = 1; i < 8; i++)
		{
			int _baseId = i * 10; //id башни
			int _researchedCount = 0;
			for (int j = 1; j < 9; j++){
				int _position = _baseId + j;
				if(turretIsResearched[_position] == true) _researchedCount++;
				if(_researchedCount > _res) 
				{
					_res = _researchedCount;
				}
			}
		}
		return _res;
	}

	//Исследованные башни
	int ReturnTurretsUpgradeCount(){
		int _res = 0;
		for (int i = 10; i < turretIsResearched.Length; i++)
		{
			if(i % 10 != 0 && turretIsResearched[i]) _res++;
		}
		return _res;
	}

	/// <summary>
	/// Counts researched entries at 10, 20, 30 and so on.
	/// </summary>
	int ReturnTurretsCount(){
		int _res = 0;
		for(int i = 10; i < turretIsResearched.Length; i+= 10){
			if(turretIsResearched[i]) _res++;
		}
		return _res;
	}

	/// <summary>
	/// The tens digit picks the counter; ids below 10 or from 80 up change nothing.
	/// </summary>
	public void PlayerBuiltSomeTurret(int _id){
		switch(_id/10){
			case 1: localPlayer.machineguns++; 
			break;
			case 2: localPlayer.generator++;
			break;
			case 3: localPlayer.rockets++;
			break;
			case 4: localPlayer.AA++;
			break;
			case 5: localPlayer.slowers++;
			break;
			case 6: localPlayer.electro++;
			break;
			case 7: localPlayer.psycho++;
			break;
		}
	}

	public void EndLevel(bool _isVictory, int _exper, int _hp) {
		// Guards against a second call for the same battle; gameEnded is not cleared in this
		// class.
		if (gameEnded) return;
		gameEnded = true;
		displayNewRank = false;
		isVicotry = _isVictory;
		int _experience = 0;
		int _starsCount = 0;
		int _money = 0;
		// A defeat halves experience, except on level 666, and a negative level earns none.
		// Integer division comes first: 45 gives 22.
		if(currentLevel >= 0)
			_experience = isVicotry || currentLevel == 666 ?  _exper : Mathf.RoundToInt(_exper / 2);

		if(currentLevel == 666)
		{
			
			_money = _experience;
			// Level 666 pays its experience as money. The survival best and its upload change only
			// on a new record.
			if(localPlayer.expInSurvival < _experience){
				localPlayer.expInSurvival = _experience;
				WebManager.Instance.SendResults((int)ResultType.Survival);
			}
		}
		else
		if(currentLevel >= 0 && isVicotry)
		{
			// The first win on a level pays a flat 1000; later wins pay the experience earned.
			if(localPlayer.levelEndStars[currentLevel] == 0)
				_money = 1000;
			else 
				_money = _experience;
		}

		if(isVicotry && currentLevel >= 0 && currentLevel != 666)
		{
			// Stars come from remaining hp: 100 gives 3, 75–99 gives 2, anything lower gives 1.
			if(_hp == 100) _starsCount = 3;
			else if (_hp >= 75) _starsCount = 2;
			else _starsCount = 1;
			// Only a better star result is stored and uploaded.
			if(localPlayer.levelEndStars[currentLevel] < _starsCount){
				localPlayer.levelEndStars[currentLevel] = _starsCount;
				WebManager.Instance.SendResults((int)ResultType.AllLevels);
			}
		}
		localPlayer.Experience += _experience;
		localPlayer.UpdateBalance(_money);
		SoundControl.Instance.PlayBattleSounds(isVicotry ? SoundsType.WinSound : SoundsType.LooseSound);
		if(currentLevel >= 0)
			JournalInfoScript.AddJournalInfo(isVicotry || currentLevel == 666 ? "JournalWin" : "JournalLoose", new string[]{_experience.ToString(), _money.ToString()});
		int _newTurretID = 0;
		int _newWearID = 0;
		if(isVicotry){
			_newTurretID = TryToGetNewTurret();
			DailyTask.Instance.TaskActionDone(TaskAction.WinBattles, 0, 1);
			DailyTask.Instance.TaskActionDone(TaskAction.WinStars, _starsCount, 1);
		}
		GameController.Instance.Windows.GetComponent<UIMajorScreensDisplay>().DisplayEndBattleScreen(_isVictory, 
		_experience, _money, _starsCount, displayNewRank, _newTurretID, _newWearID);
		// Saves after the rewards and the unlock are applied, so they persist even if the game
		// closes on the result screen.
		TryToSave();
		

		string _eventName = isVicotry ? "level_win" : "level_fail";
		var _levelDict = new Dictionary<string, System.Object>();
		_levelDict.Add("level_id", currentLevel);
		_levelDict.Add("ad_shown", GameController.ShowMeAds);
		_levelDict.Add("player_level", localPlayer.rank);
		_levelDict.Add("first_play", _money == 1000);
		_levelDict.Add("turrets_count", ReturnTurretsCount());
		_levelDict.Add("upgrades_count", ReturnTurretsUpgradeCount());
		AnalEvents.SendEvent(_eventName, _levelDict);
	}

	public bool NextLevelAvailable() {
		// The current level must have stars and a level must follow it. With 5 entries, level 4
		// has 4+1 >= 5 and returns false.
		if(currentLevel < 0 || currentLevel == 666 || currentLevel + 1 >= localPlayer.levelEndStars.Length) return false;
		bool _res = false;
		if(localPlayer.levelEndStars[currentLevel] > 0)
			_res = true;
		return _res;
	}

	public bool NextPlanetAvailable(int _currentPlanet, int _totalPlanets){
		bool res = false;
		// The planet's last level, index planet*10+9 (29 for planet 2), must have stars.
		if(_currentPlanet < _totalPlanets - 1 && localPlayer.levelEndStars[_currentPlanet * 10 + 9] > 0)
			res = true;
		return res;
	}

	int TryToGetNewTurret () {
		int id = 10;
		// Set levels unlock a given turret; every other level maps to id 10. The return is the
		// turret kind, such as 3 for id 30 after level 4, or 0 when that id was already
		// researched.
		switch (CurrentLevel) {
		case 0:
			id = 20; //Восстановитель
			break;
		case 4:
			id = 30; //Лазерная пукалка.
			break;
		case 9:
			id = 40; //Лазерный пулемет.
			break;
		case 14:
			id = 50; //Огненный циклон
			break;
		case 24:
			id = 60; //Склизкий пупок
			break;
		case 34:
			id = 70; //Психоконстанта
			break;
		default:
			break;

		}
		if(!turretIsResearched[id]){
			turretIsResearched[id] = true;
			TH.TutorialReady("polygon");
			TH.Check();
			return id / 10;
		}
			
		return 0;
	}

	public void NewLevel() {
		displayNewRank = true;
		if(mainMenuControllerScript != null)
			mainMenuControllerScript.UpdateRankIcons();
		DailyTask.Instance.TaskActionDone(TaskAction.NewLevel, 0, 1);
		JournalInfoScript.AddJournalInfo("JournalNewRank", new string[]{localPlayer.rank.ToString()});
		if(localPlayer.rank == 2) {
			TH.TutorialReady("dailycs");
			DailyTask.Instance.TaskActionDone(TaskAction.ReachLevel3, 0, 1);
		}
		if(localPlayer.rank == 4) {
			TH.TutorialReady("upgrades");
		}
		string _eventName = "level_up";
		var _levelDict = new Dictionary<string, System.Object>();
		_levelDict.Add("player_level", localPlayer.rank);
		_levelDict.Add("current_level", maxLevel);
		_levelDict.Add("current_balance", localPlayer.Balance);
		_levelDict.Add("alltime_balance", localPlayer.totalCollectedCrystals);
		_levelDict.Add("turrets", localPlayer.allAvailableTurrets);
		AnalEvents.SendEvent(_eventName, _levelDict);
	}

	/// <summary>
	/// Builds a localization key, for example "rankname_5" for rank 5.
	/// </summary>
	public string ReturnRankName(string _rank){
		return LM.GetLocalizedValue("rankname_" + _rank);
	}

	public string ReturnRankName(){
		return LM.GetLocalizedValue("rankname_" + localPlayer.rank);
	}

	public void ChangeLanguage() {
		// Switches between "ru" and "en"; any other current value becomes "ru".
		if(LocalizationManager.Localization == "ru")
			LocalizationManager.Localization = "en";
		else LocalizationManager.Localization = "ru";
		LM.LoadLocalizedText();
	}

	void onNonConsumablePurchase(PurchaseEventArgs args){
        Debug.Log ( "Purchased - " + args.purchasedProduct.definition.id);
        NCWereBought(args.purchasedProduct, true);
	}

	public void NCWereBought (Product p, bool owned) {
		// Only "remove_ads" changes state, setting premium to the owned flag; other products are
		// ignored.
		switch (p.definition.id) {
			
			case "remove_ads":
				premium = owned;
				break;
		}
	}

	public void ReceivedGameRestart(){
		// The restart flag stops OnApplicationQuit from writing the deleted save back.
		restart = true;
		SoundControl.Instance.ResetSettings();
		File.Delete(GetSaveFilePath());
		Application.Quit();
	}

	public virtual void OnApplicationQuit() {
		// Unpaid clothes come off before saving, so the save holds only bought or standard items
		// as worn.
		discardCartWear();
		if(!restart) TryToSave();
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// Saves on pause only in the menu, not mid-battle.
		if(pauseStatus == true && State == GameState.Bridge) TryToSave();
	}

	#region SAVE/LOAD

	PlayerSave MakePlayerSave() {
		
		PlayerSave save = new PlayerSave();
		
		save.svBalance = localPlayer.Balance;
		save.svExperience = localPlayer.Experience;

		save.svRank = localPlayer.rank;

		save.researchedTurrets = turretIsResearched;

		save.choosenTurets = choosenTurets;

		save.svDestroyedEnemies = localPlayer.destroyedEnemies;

		save.svTotalCollectedCrystals = localPlayer.totalCollectedCrystals;
		save.svDiggedTurrets = localPlayer.diggedTurrets;

		save.svTotalCollectedEnergy = localPlayer.totalCollectedEnergy;

		save.svWearedClothes = wearedClothes.ToArray();

		save.svOwnedClothes = ownedClothes.ToArray();

		save.premium = premium;

		save.svMachineguns = localPlayer.machineguns;
		save.svRockets = localPlayer.rockets;
		save.svSlowers = localPlayer.slowers;
		save.svElectro = localPlayer.electro;
		save.svAA = localPlayer.AA;
		save.svGenerator = localPlayer.generator;
		save.svPsycho = localPlayer.psycho;
		save.localization = LocalizationManager.Localization;
		save.lastSelectedPlanet = localPlayer.lastFightPlanet;
		// With no achievements the array stays null, and ApplySave then keeps the player's current
		// list.
		if(localPlayer.allAchievements.Count > 0){
			save.svLastAchievments = new LastAchievesSave[localPlayer.allAchievements.Count];
			for(int i = 0; i < localPlayer.allAchievements.Count; i++)
				save.svLastAchievments[i] = localPlayer.allAchievements[i];
		}
			
		save.levelEndStars = localPlayer.levelEndStars;
		if(tasksScript == null) tasksScript = gameObject.GetComponent<DailyTask>();
		if(tasksScript != null){
			save.lastTaskAddTime = tasksScript.LastTaskAddTime;
			save.lastTaskRemoveTime = tasksScript.LastTaskRemoveTime;
			TaskDaily[] _tasks = tasksScript.ReturnPlayerTasks();
			if(_tasks != null) save.playersTasks = _tasks;
		}
			
		if(JournalInfoScript != null && JournalInfoScript.JournalLines.Count > 0){
			// Array length is min(count, 3): 5 lines give 3 slots, 2 lines give 2.
			save.journalInfo = new JournalInfo.info[Math.Min(JournalInfoScript.JournalLines.Count, 3)];
			// Up to three journal lines are copied.
			for(int i = 0; i < JournalInfoScript.JournalLines.Count && i < 3; i++)
				save.journalInfo[i] = JournalInfoScript.JournalLines[i];
		}
		save.localization = LocalizationManager.Localization;
		save.LastReceivedAchieves = LastReceivedAchives;
		save.svSpeedUpTime = (int)localPlayer.speedUpTime;
		save.svExpInSurvival = localPlayer.expInSurvival;
		return save;
	}

	void ApplySave(PlayerSave _save){
		wearedClothes.Clear();
		localPlayer.AssignSavedExperience(_save.svExperience);
		localPlayer.rank = _save.svRank;
		localPlayer.destroyedEnemies = _save.svDestroyedEnemies;
		localPlayer.totalCollectedCrystals = _save.svTotalCollectedCrystals;
		localPlayer.diggedTurrets = _save.svDiggedTurrets;
		localPlayer.totalCollectedEnergy = _save.svTotalCollectedEnergy;
		// ChangeLanguage toggles, so one call reaches the saved language when it is "ru" or "en".
		if(LocalizationManager.Localization != _save.localization)
			ChangeLanguage();

		// A saved array of any length other than 80 is dropped, and all turrets start
		// unresearched.
		turretIsResearched = new bool [80];
		if(_save.researchedTurrets != null && turretIsResearched.Length == _save.researchedTurrets.Length){
			 turretIsResearched = _save.researchedTurrets; 
		}

		choosenTurets = _save.choosenTurets;

			// Saved owned ids are added to whatever ownedClothes already holds, since this list is
			// not cleared first.
			if(_save.svOwnedClothes.Length > 0){
				for(int i = 0; i < _save.svOwnedClothes.Length; i++){
					ownedClothes.Add(_save.svOwnedClothes[i]);
				} 
			}

			if(_save.svWearedClothes.Length > 0){
				for(int j = 0; j < _save.svWearedClothes.Length; j++){
					wearedClothes.Add(_save.svWearedClothes[j]);
					}
			}
			
		localPlayer.Balance = _save.svBalance;
		localPlayer.machineguns = _save.svMachineguns;
		localPlayer.rockets = _save.svRockets;
		localPlayer.slowers = _save.svSlowers;
		localPlayer.electro = _save.svElectro;
		localPlayer.AA = _save.svAA;
		localPlayer.generator = _save.svGenerator;
		localPlayer.psycho = _save.svPsycho;
		premium = _save.premium;
		localPlayer.lastFightPlanet = _save.lastSelectedPlanet;
		if(_save.svLastAchievments != null && _save.svLastAchievments.Length > 0){
			localPlayer.allAchievements = new List<LastAchievesSave>();
			for(int i = 0; i < _save.svLastAchievments.Length; i++){
				localPlayer.allAchievements.Add(_save.svLastAchievments[i]);
			}
		}
		localPlayer.levelEndStars = _save.levelEndStars;
		if(tasksScript == null) tasksScript = gameObject.GetComponent<DailyTask>();
		if(tasksScript != null){
			tasksScript.LastTaskAddTime = _save.lastTaskAddTime;
			tasksScript.LastTaskRemoveTime = _save.lastTaskRemoveTime;
			if(_save.playersTasks != null && _save.playersTasks.Length > 0){
				tasksScript.AssignSavedTasks(_save.playersTasks);
			}
		}
		if(JournalInfoScript != null && _save.journalInfo != null && _save.journalInfo.Length > 0){
			for(int i = 0; i < _save.journalInfo.Length; i++){
				JournalInfoScript.JournalLines.Add(_save.journalInfo[i]);
			}
		}
		// A save without this data gets an empty map, so every achieved level is announced again.
		LastReceivedAchives = _save.LastReceivedAchieves != null ? _save.LastReceivedAchieves : new Dictionary<int, int>();
		localPlayer.speedUpTime = _save.svSpeedUpTime;
		localPlayer.expInSurvival = _save.svExpInSurvival;
	}

	public void TryToSave(){
		PlayerSave _saveData = MakePlayerSave();
		// alreadySaving keeps a nested call from opening the same file twice.
		if(_saveData == null || alreadySaving) return;
		alreadySaving = true;
		BinaryFormatter bf = new BinaryFormatter();
		
		if(!Directory.Exists(Path.GetDirectoryName(GetSaveFilePath()))){
			Directory.CreateDirectory(Path.GetDirectoryName(GetSaveFilePath()));
		}
		// The old file is removed and a new one created at persistentDataPath/save/SaveData.sav.
		if(File.Exists(GetSaveFilePath())) {
			File.Delete(GetSaveFilePath());
		}
		FileStream file = new FileStream(GetSaveFilePath(), FileMode.Create);
		bf.Serialize(file, _saveData);
		file.Close();
		Debug.Log("Save completed");
		alreadySaving = false;
	}

	string GetSaveFilePath() {
		string _fullFolder = Path.Combine(Application.persistentDataPath, "save");
		return Path.Combine(_fullFolder, "SaveData.sav");
	}

	/// <summary>
	/// Used only when loading. It accepts arrays of allowed elements, primitives, enums, string,
	/// decimal, DateTime and TimeSpan. It also accepts types from PlayerSave's assembly, and
	/// core-library generic collections and Nullable whose type arguments are all allowed;
	/// Dictionary&lt;int,int&gt; passes. Any other type throws, and loading then fails.
	/// </summary>
	private sealed class SaveFileBinder : SerializationBinder {
		public override Type BindToType(string assemblyName, string typeName) {
			Type _type = Type.GetType(typeName + ", " + assemblyName);
			if(_type == null || !IsSaveType(_type))
				throw new SerializationException("Unexpected type in save file: " + typeName);
			return _type;
		}

		static bool IsSaveType(Type t) {
			if(t.IsArray) return IsSaveType(t.GetElementType());
			if(t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(TimeSpan)) return true;
			if(t.Assembly == typeof(PlayerSave).Assembly) return true;
			if(t.IsGenericType && t.Assembly == typeof(object).Assembly &&
				(t.Namespace == "System.Collections.Generic" || t.GetGenericTypeDefinition() == typeof(Nullable<>)))
				return t.GetGenericArguments().All(IsSaveType);
			return false;
		}
	}

	bool TryToLoadGame() {
		BinaryFormatter bf = new BinaryFormatter();
		// The binder must be set before Deserialize so that every type in the file passes through
		// it.
		bf.Binder = new SaveFileBinder();
		if(File.Exists(GetSaveFilePath())) {
			FileStream file = File.Open(GetSaveFilePath(), FileMode.Open);
			// The save is applied before the stream is closed. A save that can't be read (corrupt,
			// or holding a type the binder refuses) counts as none: a new profile starts.
			PlayerSave save;
			try {
				save = (PlayerSave) bf.Deserialize(file);
			} catch(Exception) {
				file.Close();
				return false;
			}
			ApplySave(save);
			file.Close();
			return true;
		}
		Debug.Log("No save file detected");
		return false;
	}

	#endregion
}
