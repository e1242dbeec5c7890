/*
 * Builds a vertically scrolling grid level from pooled objects. Start lays down twelve rows of up
 * to eleven objects each. Each time the hero's height passes another whole tile, one row is added
 * at the top and the oldest row goes back to the pool, along with any coast segment or archer that
 * has fallen far enough below. The objects in a row are rolled from a probability pack chosen by
 * row index, and the packs are loaded from JSON in Awake. Separately, Update runs a countdown that
 * spawns archers on alternating sides at the newest row, with a shrinking interval.
 */
using  MarchingBytes;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class LevelGenerator : MonoBehaviour {

	/// <summary>
	/// (int)(11 / 2f) is 5, so columns run from -5 to 5 tiles around x = 0, and the coast and
	/// archers sit one tile further out.
	/// </summary>
	public const int ROW_WIDTH = 11;
	private const int START_ROW_AMOUNT = 12;
	private const float ARCHER_HEIGHT = 3f;
	private const int VOLCANO_SPAWN_ROW_INDEX = 5;
	private const float VOLCANO_X_POSITION = 7.05f;

	private const string TILES_POOL = "Tile";
	private const string COAST_POOL = "Coast";
	private const string ARCHER_POOL = "Archer";
    private const string VOLCANO_POOL = "Volcano";

    [SerializeField]
    private GameObject tutorialRockFab, tutorialBottleFab;

	#region generator fields

	private ListOfProbabilities probabilitiesList;
	/// <summary>
	/// Live rows, oldest first. The count stays at START_ROW_AMOUNT because each row added in
	/// HeroPositionChanged is matched by removing index 0.
	/// </summary>
	private List<LevelRow> rowsList = new List<LevelRow> ();
	private List<LevelRow> coastList = new List<LevelRow> ();
	private List<LevelRow> archersList = new List<LevelRow> ();

	/// <summary>
	/// Awake overwrites these defaults with config values and then resets the countdown to the
	/// loaded archerSpawnTime.
	/// </summary>
	private float currentArcherCountdown = 2f;
	private float archerSpawnTime = 2f;
	private float archerMinSpawnTime = 4f;
	private float archerDecreaseTimeRate = 0.5f;

	private float startPositionY = 0f;
	private int tilesPassed = 0;
	/// <summary>
	/// The first archer spawns on the right (positive x) because this starts false.
	/// </summary>
	private bool isArcherLeft = false;

    private List<Subscription> subscriptionList = new List<Subscription>();
    #endregion

    void Awake(){
		subscriptionList.Add(HeroBehaviour.heroPositonChanged.Subscribe(HeroPositionChanged));
        subscriptionList.Add(EventAggregator.TutorialFirstPartFinished.Subscribe(GenerateTutorialRow));

        // The bottom edge of the camera view in world space, which becomes the y of row 0. It must
        // be set before Start builds rows.
        startPositionY = Camera.main.ViewportToWorldPoint (Vector3.zero).y;
		LoadProbabilities ();

		LoadConfigData ();
		currentArcherCountdown = archerSpawnTime;
	}

	void Start () {
		CreateLevel ()	;
	}

	private void LoadProbabilities(){
		var levelProbabilities = DataController.GetStringValue ("Probabilities");
		var data = JSON.Parse (levelProbabilities);
		probabilitiesList = new ListOfProbabilities ();

		// Each JSON child is read by position as maxRow, empty, big rock, small rock, bottle,
		// shoal. All packs are added here, before the first indexer call caches the maxRow list.
		foreach (JSONNode node in data.Children) {
			Probabilities probabilities = new Probabilities (node [0].AsInt, node [1].AsFloat, node [2].AsFloat, node [3].AsFloat, node [4].AsFloat, node [5].AsFloat);
			probabilitiesList.AddProbabilities (probabilities);
		}
	}

	private void LoadConfigData(){
		archerSpawnTime = DataController.GetFloatValue ("ArcherSpawnTime");
		archerMinSpawnTime = DataController.GetFloatValue ("ArcherMinSpawnTime");
		archerDecreaseTimeRate = DataController.GetFloatValue ("ArcherDecreaseSpawnTime");
	}

	private void CreateLevel(){
		for (int rowIndex = 0; rowIndex < START_ROW_AMOUNT; rowIndex++) {
			GenerateRow (rowIndex);
		}
	}

	#region level generation


	private void GenerateRow(int rowIndex){
		rowsList.Add (new LevelRow ());
		// Row y is startPositionY plus rowIndex tiles. For example, a start of -5 and tileSize 1.5
		// put row 4 at y 1.
		rowsList [rowsList.Count - 1].yPosition = GetRowYPosition (rowIndex);
		rowsList [rowsList.Count - 1].rowIndex = rowIndex;

		// тайлы по бокам
		GenerateCoast (GetRowYPosition (rowIndex));

		GenerateObjects (rowIndex, rowsList [rowsList.Count - 1]);

		// Only row 5 gets the volcano. It is added to that row's objectsList, so it returns to the
		// pool when the row is removed.
		if (rowIndex == VOLCANO_SPAWN_ROW_INDEX)
			SpawnVolcano (rowsList [rowsList.Count - 1]);
	}

	private void GenerateTiles(int rowIndex, LevelRow levelRow){
		levelRow.tilesList = new List<GameObject> ();

		int intCenter = (int)(ROW_WIDTH / 2f);
		for (int i = -intCenter; i <= intCenter; i++) {
			Vector3 tempVectorPosition = new Vector3 (i * GameController.tileSize, levelRow.yPosition, 0f);

			GameObject tempObject = EasyObjectPool.instance.GetObjectFromPool (TILES_POOL, tempVectorPosition, Quaternion.identity);

			levelRow.tilesList.Add (tempObject);
		}
	}

	private void GenerateObjects(int rowIndex, LevelRow levelRow){
		levelRow.objectsList = new List<GameObject> ();

		// Takes the pack whose maxRow first exceeds rowIndex. In the tutorial -1 is passed, which
		// lands on the first pack whose maxRow is above -1.
		Probabilities probabilities = probabilitiesList [rowIndex];
        if (GameController.isTutorial)
            probabilities = probabilitiesList[-1];

		int intCenter = (int)(ROW_WIDTH / 2f);
		for (int i = -intCenter; i <= intCenter; i++) {
			Vector3 tempVectorPosition = new Vector3 (i * GameController.tileSize, levelRow.yPosition, 0f);

			// Each column rolls on its own, and Empty leaves the cell without an object. Other
			// types take the pool named after the enum value, so pool names must match TileType
			// names. RockBig is the exception and splits between two pools.
			TileType generatedTileType = probabilities.GenerateTileType ();
			if(generatedTileType != TileType.Empty){
				GameObject tempObject = null;
				if (generatedTileType == TileType.RockBig)
					tempObject = EasyObjectPool.instance.GetObjectFromPool (GetRockBigPoolName(), tempVectorPosition, Quaternion.identity);
				else
                    tempObject = EasyObjectPool.instance.GetObjectFromPool(generatedTileType.ToString(), tempVectorPosition, Quaternion.identity);

                levelRow.objectsList.Add (tempObject);
			}
		}
	}

    private string GetRockBigPoolName() {
        // Integer Random.Range excludes the maximum, so the result is 0 or 1 with even odds.
        return Random.Range(0, 2) == 1 ? "RockBig" : "RockBig_2";
    }

    private void GenerateCoast(float yPosition){
		// A new segment is made only when the last one no longer reaches this row. With coastSize
		// 3 and tileSize 1, a segment at y 0 covers the rows at 0, 1 and 2, and the row at 3
		// starts the next segment.
		if (coastList.Count > 0 && coastList [coastList.Count - 1].yPosition + GameController.coastSize > yPosition)
			return;

		float generatedYPosition = yPosition;
		if (coastList.Count > 0) 
			generatedYPosition = coastList [coastList.Count - 1].yPosition + GameController.coastSize;

		LevelRow tempRow = new LevelRow ();
		coastList.Add (tempRow);
		tempRow.objectsList = new List<GameObject> ();

		int intCenter = (int)(ROW_WIDTH / 2f);
		// This is 5 tiles plus one, so with tileSize 1 the right coast sits at x 6 and the left
		// one at -6.
		float coastXCoordinate = (intCenter * GameController.tileSize + GameController.tileSize);

		coastList [coastList.Count - 1].yPosition = generatedYPosition;

        Vector3 tempVectorPosition = new Vector3 (coastXCoordinate, generatedYPosition, 0f);

        GameObject tempObject = EasyObjectPool.instance.GetObjectFromPool("CoastRight", tempVectorPosition, Quaternion.identity);
        tempRow.objectsList.Add (tempObject);

        tempVectorPosition.x *= -1f;

		GameObject tempObject2 = EasyObjectPool.instance.GetObjectFromPool ("CoastLeft", tempVectorPosition, Quaternion.identity);
		tempRow.objectsList.Add (tempObject2);
	}

    private void SpawnVolcano(LevelRow levelRow){
        Vector3 tempVectorPosition = new Vector3(VOLCANO_X_POSITION, levelRow.yPosition, 0);
        GameObject tempObject = EasyObjectPool.instance.GetObjectFromPool(VOLCANO_POOL, tempVectorPosition, Quaternion.identity);
        levelRow.objectsList.Add(tempObject);
    }

    #endregion

    private void Update(){
		CountdownToArcher ();
	}

	private void CountdownToArcher(){
		// A countdown at or below zero is never refreshed, so a loaded ArcherSpawnTime of zero or
		// less means no archer ever spawns.
		if (currentArcherCountdown > 0) {
			currentArcherCountdown -= GameController.deltaTime;
			if (currentArcherCountdown <= 0) {
				GenerateArcher ();

				// The interval shrinks by the rate after each spawn, and Mathf.Max keeps it at or
				// above the minimum. For example, 6 with rate 0.5 and minimum 4 gives 5.5, 5, 4.5,
				// 4, 4. A value already below the minimum is raised to it.
				archerSpawnTime -= archerDecreaseTimeRate;
				archerSpawnTime = Mathf.Max (archerSpawnTime, archerMinSpawnTime);

				currentArcherCountdown = archerSpawnTime;
			}
		}
	}

	
	private void GenerateArcher(){
		LevelRow tempRow = new LevelRow ();
		archersList.Add (tempRow);
		tempRow.objectsList = new List<GameObject> ();

		int intCenter = (int)(ROW_WIDTH / 2f);
		float arrowXCoordinate = (intCenter * GameController.tileSize + GameController.tileSize);

		// Uses the newest row's y, so rowsList must not be empty. Start fills it before the first
		// Update.
		Vector3 tempVectorPosition = new Vector3 (arrowXCoordinate, GetRowYPosition (rowsList [rowsList.Count - 1].rowIndex), 0f);
		tempVectorPosition.x *= isArcherLeft ? -1 : 1;

		tempRow.yPosition = tempVectorPosition.y;

		GameObject tempObject = EasyObjectPool.instance.GetObjectFromPool (ARCHER_POOL, tempVectorPosition, Quaternion.identity);
		tempRow.objectsList.Add (tempObject);

		Vector3 tempScale = tempObject.transform.localScale;

		// The pooled object's x scale is made negative on the left and positive on the right,
		// whatever scale it came back with.
		if (isArcherLeft) {
			if (tempScale.x > 0)
				tempScale.x *= -1f;
		} else {
			if (tempScale.x < 0)
				tempScale.x = Mathf.Abs (tempScale.x); 
		}

		tempObject.transform.localScale = tempScale;

		isArcherLeft = !isArcherLeft;
	}

	//методы взаимодействия с героем, камерой

	private void HeroPositionChanged(Vector3 position){
		// The (int) cast truncates, so with tileSize 1 a hero at y 3.7 is on tile 3. tilesPassed
		// rises by one per event, so a jump over several tiles adds one row per event until it
		// catches up.
		if ((int)(position.y / GameController.tileSize) > tilesPassed) {
			tilesPassed++;
			GenerateRow (rowsList [rowsList.Count - 1].rowIndex + 1);
			DeactivateArcher ();

			// The coast check, like the archer check, compares against rowsList[0] before that row
			// is removed. A coast segment goes once its top edge is below that oldest row.
			if (coastList.Count > 0 && coastList [0].yPosition + GameController.coastSize < rowsList [0].yPosition) {
				DeactivateCoast (0);
			}

			DeactivateRow (0);
		}
	}

	#region geometry and visuals

	private float GetRowYPosition(int rowIndex){
		return startPositionY + rowIndex * GameController.tileSize;
	}

	private void DeactivateRow(int rowIndex){
		// GenerateRow leaves tilesList null, so each list is null-checked before its objects are
		// returned.
		var row = rowsList [rowIndex];

		if (row.objectsList != null)
			foreach (var obj in row.objectsList) {
				EasyObjectPool.instance.ReturnObjectToPool (obj);
			}

		if (row.tilesList != null)
			foreach (var obj in row.tilesList) {
				EasyObjectPool.instance.ReturnObjectToPool (obj);
			}

		rowsList.RemoveAt (rowIndex);
	}

	private void DeactivateCoast(int rowIndex){
		var row = coastList [rowIndex];

		if (row.objectsList != null)
			foreach (var obj in row.objectsList) {
				EasyObjectPool.instance.ReturnObjectToPool (obj);
			}

		if (row.tilesList != null)
			foreach (var obj in row.tilesList) {
				EasyObjectPool.instance.ReturnObjectToPool (obj);
			}

		coastList.RemoveAt (rowIndex);
	}

	private void DeactivateArcher(){
		if (archersList.Count <= 0)
			return;

		// Only the oldest archer is checked, and it returns to the pool once the oldest row is at
		// least ARCHER_HEIGHT above it. For example, an archer at y 10 is removed when that row
		// reaches 13. At most one archer is removed per row step.
		if (rowsList [0].yPosition < archersList [0].yPosition + ARCHER_HEIGHT)
			return;

		var row = archersList [0];

		if (row.objectsList != null)
			foreach (var obj in row.objectsList) {
				EasyObjectPool.instance.ReturnObjectToPool (obj);
			}

		if (row.tilesList != null)
			foreach (var obj in row.tilesList) {
				EasyObjectPool.instance.ReturnObjectToPool (obj);
			}

		archersList.RemoveAt (0);
	}

    /// <summary>
    /// Runs when the first tutorial part finishes. Both objects come from Instantiate rather than
    /// the pool and are kept in no list, so the Deactivate methods never return them.
    /// </summary>
    private void GenerateTutorialRow()
    {
        CameraBehaviour tempCamera = Camera.main.GetComponent<CameraBehaviour>();

        //for the first reward
        Vector3 position = tempCamera.transform.position + GameController.tileSize * new Vector3(-1, 4);
        position.z = 0;
        GameObject firstRowElement = Instantiate(tutorialBottleFab, position, Quaternion.identity);

        //for the second reward
        position = tempCamera.transform.position + new Vector3(GameController.tileSize, tempCamera.cameraHalfHeight + GameController.tileSize / 2);
        position.z = 0;
        GameObject secondRowElement = Instantiate(tutorialRockFab, position, Quaternion.identity);
    }

    #endregion

    /// <summary>
    /// Holds the bookkeeping for one row, coast segment or archer: its y for the removal checks,
    /// and the pooled objects to return.
    /// </summary>
    private class LevelRow{

		public float yPosition { get; set; }

		public int rowIndex { get; set; }

		public List<GameObject> objectsList { get; set; }

		public List<GameObject> tilesList { get; set; }
	}

	[System.Serializable]
	class ListOfProbabilities{

		[SerializeField]
		private List<Probabilities> listOfProbabilities = new List<Probabilities>();

		private List<int> listOfMaxRows;

		public Probabilities this[int i]{
			get{
				return listOfProbabilities[GetIndexOfProbabilitiesPack(i)];
			}
		}

		/// <summary>
		/// Returns the first pack whose maxRow is greater than rowIndex, or else the last pack, so
		/// packs must be in ascending maxRow order. For example, with maxRows 10, 30 and 100, row 5
		/// gives pack 0, row 10 gives pack 1 and row 250 gives pack 2.
		/// </summary>
		private int GetIndexOfProbabilitiesPack(int rowIndex){
			// The list is built once on first lookup and cached, so packs added after that are not
			// seen.
			if(listOfMaxRows == null)
				GenerateListOfMaxRows();

			for(int i = 0; i < listOfMaxRows.Count; i++){
				if(rowIndex < listOfMaxRows[i])
					return i;
			}

			return listOfMaxRows.Count - 1;
		}

		private void GenerateListOfMaxRows(){
			listOfMaxRows = new List<int>();
			for(int i = 0; i < listOfProbabilities.Count; i++){
				listOfMaxRows.Add(listOfProbabilities[i].maxRow);
			}
		}

		public void AddProbabilities(Probabilities probabilities){
			listOfProbabilities.Add(probabilities);
		}

	}

	[System.Serializable]
	class Probabilities{

		/// <summary>
		/// Percent weights per tile type, filled only by the parameterized constructor. On an
		/// instance made with the empty constructor, the accessors below throw
		/// KeyNotFoundException.
		/// </summary>
		private Dictionary<TileType, float> probabilities = new Dictionary<TileType, float> ();

		public Probabilities(){}

		public Probabilities(int maxRow, float emptyTile, float bigRock, float smallRock, float bottle, float shoal){
			this.maxRow = maxRow;

			probabilities.Add (TileType.Empty, emptyTile);
			probabilities.Add (TileType.RockBig, bigRock);
			probabilities.Add (TileType.RockSmall, smallRock);
			probabilities.Add (TileType.Bottle, bottle);
			probabilities.Add (TileType.Shoal, shoal);
		}

		public int maxRow { get; private set;}
		public float emptyTile {get{ return probabilities [TileType.Empty]; }}
		public float bigRock {get{ return probabilities [TileType.RockBig]; }}
		public float smallRock {get{ return probabilities [TileType.RockSmall]; }}
		public float bottle {get{ return probabilities [TileType.Bottle]; }}
		public float shoal {get{ return probabilities [TileType.Shoal]; }}

		/// <summary>
		/// Cumulative thresholds on a 0-99 roll; the order Empty, RockSmall, RockBig, Shoal,
		/// Bottle must match GenerateTileType.
		/// </summary>
		private float GetSequentProbability(TileType tilesType){
			switch(tilesType){
			case TileType.Empty:
				return emptyTile;
			case TileType.RockSmall:
				return (emptyTile + smallRock);
			case TileType.RockBig:
				return (emptyTile + smallRock + bigRock);
			case TileType.Shoal:
				return (emptyTile + smallRock + bigRock + shoal);
			case TileType.Bottle:
				return (emptyTile + smallRock + bigRock + shoal + bottle);
			default:
				Debug.LogError("No such tile!");
				return 0f;
			}
		}

		public TileType GenerateTileType(){
			// An integer roll from 0 to 99 is compared with cumulative thresholds. For example,
			// empty 60, small 10, big 10, shoal 5 and bottle 5 give thresholds 60, 70, 80, 85 and
			// 90, so a roll of 72 is RockBig.
			int chance = Random.Range (0, 100);

			// Rolls at or above the Bottle threshold yield Empty.
			return chance < GetSequentProbability(TileType.Empty) ? TileType.Empty : 
				   chance < GetSequentProbability(TileType.RockSmall) ? TileType.RockSmall : 
				   chance < GetSequentProbability(TileType.RockBig) ? TileType.RockBig :
				   chance < GetSequentProbability(TileType.Shoal) ? TileType.Shoal :
				   chance < GetSequentProbability(TileType.Bottle) ? TileType.Bottle : TileType.Empty;
		}
	}

	/// <summary>
	/// Releases both subscriptions made in Awake.
	/// </summary>
	void OnDestroy(){
		foreach (Subscription tempSubscription in subscriptionList) {
			tempSubscription.Unsubscribe ();
		}
	}
}
