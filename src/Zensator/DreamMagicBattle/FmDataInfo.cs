/*
 * Defines the quest word table row and a singleton manager that keeps one dictionary of rows per
 * table type, keyed by each row's Key. LoadAll creates or reuses the singleton, clears it, then
 * hands the asset's bytes to the base manager's binary reader. When a workbook is imported,
 * ImportExcelDatas reads the QuestTable sheet, checks each row for both words and drops rows
 * missing either. The static lookups index the dictionary array by enum value through Instance, so
 * the singleton must exist before any of them is called, which LoadAll ensures.
 */
using FlexFramework.Excel;
using GameFramework;
using GameFramework.DataInfo;
using GameFramework.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;


namespace Zensator.DreamMagicBattle
{
    /// <summary>
    /// Max is not a table: it counts the table types and sizes the manager's dictionary array, so
    /// new types must be added before it.
    /// </summary>
    public enum eDataInfoType
    {
        QuestTable,
        Max
    }

    [Serializable]
    [Table(0)]
    public abstract class FmDataInfo : JDataInfo
    {
        [Column(0)]
        public int Key;

        /// <summary>
        /// Rows that do not override this report Max, which is not a valid index into the manager's
        /// dictionaries.
        /// </summary>
        public virtual eDataInfoType DataInfoType => eDataInfoType.Max;
    }

    [Serializable]
    [Table(0)]
    public class FmDataInfo_QuestTable : FmDataInfo
    {
        [Column(1)]
        public int Grade;

        [Column(2)]
        public string EnglishWord;

        [Column(3)]
        public string KoreaWord;

        /// <summary>
        /// Starts false and only becomes true through SetDataVerification; rows still false are
        /// removed during import.
        /// </summary>
        public bool QuestDataValidity = false;

        public override eDataInfoType DataInfoType => eDataInfoType.QuestTable;

        /// <summary>
        /// Marks the row valid only when both words are non-empty; otherwise it logs one red line
        /// per missing word, naming the row by Key, and leaves the row invalid.
        /// </summary>
        public void SetDataVerification()
        {
            bool isEngWordEmpty = string.IsNullOrEmpty(EnglishWord);
            bool isKoreaWordEmpty = string.IsNullOrEmpty(KoreaWord);

            if (!isEngWordEmpty && !isKoreaWordEmpty)
            {
                QuestDataValidity = true;
                return;
            }

            if (isEngWordEmpty) { JLogger.ColorWrite(eLogColor.RED, $"[데이터 문제있음]  DataKey  :  {Key}  -  [ 영어단어 없음 ]"); }
            if (isKoreaWordEmpty) { JLogger.ColorWrite(eLogColor.RED, $"[데이터 문제있음]  DataKey  :  {Key}  -  [ 한국 뜻 없음 ]"); }

            QuestDataValidity = false;

        }
    }


    [Serializable]
    public class FmDataInfoManager : JDataInfoManager
    {
        /// <summary>
        /// One dictionary per eDataInfoType value below Max, indexed by the enum cast to int; with
        /// only QuestTable this is an array of length one.
        /// </summary>
        protected Dictionary<int, FmDataInfo>[] _allDatas = new Dictionary<int, FmDataInfo>[(int)eDataInfoType.Max];

        /// <summary>
        /// Fills every slot so the lookups never meet a null dictionary.
        /// </summary>
        protected FmDataInfoManager()
        {
            for (int i = 0; i < (int)eDataInfoType.Max; i++)
            {
                _allDatas[i] = new Dictionary<int, FmDataInfo>();
            }
        }

        public static FmDataInfoManager Instance => _instance as FmDataInfoManager;
        public static Dictionary<int, FmDataInfo>[] AllDatas => Instance._allDatas;

        /// <summary>
        /// Puts new dictionaries into the same array, so a manager that shares this array through
        /// CloneDataInfos sees the emptied tables too.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            for (int i = 0; i < (int)eDataInfoType.Max; i++)
            {
                _allDatas[i] = new Dictionary<int, FmDataInfo>();
            }
        }

        #region Editor

        private const string ExcelPath = "Resources/00. DataInfo/DreamMagicBattleExcel.xlsx";
        private const string TextDataPath = "Resources/00. DataInfo/DreamMagicBattleText.txt";

        #endregion

        /// <summary>
        /// Dictionary.Add throws on a repeated Key, unlike the TryAdd used during Excel import.
        /// </summary>
        public static void AddDataInfo(eDataInfoType di, FmDataInfo data)
        {
            AllDatas[(int)di].Add(data.Key, data);
        }

        public static FmDataInfo Find(eDataInfoType di, int key)
        {
            return AllDatas[(int)di].GetValue(key);
        }

        public static Dictionary<int, FmDataInfo> GetDataInfos(eDataInfoType di)
        {
            return AllDatas[(int)di];
        }

        public static int GetDataInfoCount(eDataInfoType di)
        {
            return AllDatas[(int)di].Count;
        }

        /// <summary>
        /// The cast relies on the QuestTable dictionary holding only FmDataInfo_QuestTable rows.
        /// </summary>
        public static FmDataInfo_QuestTable FindQuestTableData(int key) => (FmDataInfo_QuestTable)Find(eDataInfoType.QuestTable, key);

        #region Super DataLoad

        public static void LoadAll(TextAsset jsonText)
        {
            // Being 1, this selects the binary path; at 0 the asset's text would be parsed as JSON
            // instead.
            int nUsingBinary = 1;

            JLogger.ColorWrite(eLogColor.RED, $"jsonText Length : {jsonText.bytes.Length}");

            // The first call creates the singleton and later calls reuse it, and its tables are
            // cleared before every load.
            if (_instance == null)
            {
                _instance = new FmDataInfoManager();
            }

            _instance.Clear();

            if (nUsingBinary != 0)
            {
                _instance.ReadAllBinaryDataInfos(jsonText.bytes);
            }
            else
            {
                _instance.ReadAllJsonText(jsonText.text);
            }
        }

        public override void ImportExcelDatas(WorkBook workBook)
        {
            JLogger.ColorWrite(eLogColor.CYAN, "엑셀 시트 새로 읽기");

            // TryAdd keeps the first row for a repeated Key and skips later ones without an error.
            LoadExcelSheet<FmDataInfo_QuestTable>(workBook, "QuestTable").ForEach(c => _allDatas[(int)eDataInfoType.QuestTable].TryAdd(c.Key, c));

            foreach (FmDataInfo data in _allDatas[(int)eDataInfoType.QuestTable].Values)
                ((FmDataInfo_QuestTable)data).SetDataVerification();

            // Drops every row that failed SetDataVerification, so the lookups only return rows
            // that have both words.
            _allDatas[(int)eDataInfoType.QuestTable].RemoveAll(d => !((FmDataInfo_QuestTable)d).QuestDataValidity);
        }

        /// <summary>
        /// Runs each row's OnDeserialized hook across every table.
        /// </summary>
        public override void OnLoad()
        {
            foreach (var dict in _allDatas)
            {
                foreach (var item in dict.Values)
                {
                    item.OnDeserialized();
                }
            }
        }


        /// <summary>
        /// Random.Range with ints excludes the upper bound, so Count + 1 lets it pick keys 1 to Count.
        /// </summary>
        public FmDataInfo_QuestTable GetRandomQuestData() => FindQuestTableData(UnityEngine.Random.Range(1, _allDatas[(int)eDataInfoType.QuestTable].Count + 1));


        /// <summary>
        /// Shares the source's dictionary array instead of copying it, so later changes to either
        /// manager's tables show in both.
        /// </summary>
        public override void CloneDataInfos(JDataInfoManager src)
        {
            _allDatas = ((FmDataInfoManager) src)._allDatas;
        }
        #endregion

    }
}
