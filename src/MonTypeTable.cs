/*
 * Builds a lookup from monster type codes to display names out of a tab-separated text file. The
 * header row locates the type, strsing and strplur columns. Each data row then resolves its name
 * through the Tbl string table: the plural key is tried first, then the singular key, then the
 * type code itself. The names are stored by type code in table and by kept-row order in tableN.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

namespace MedianRSU
{
	internal class MonTypeTable
    {
    	public Dictionary<string, string> table = new Dictionary<string, string>();
    	public Dictionary<int, string> tableN = new Dictionary<int, string>();
		
		private enum ColNames {type, strsing, strplur, Length};
		
    	public MonTypeTable(Tbl tbl) {
        	// Uses montype.txt in the current working directory.
        	string path = Directory.GetCurrentDirectory();
        	CreateTable(Path.Combine(path, "montype.txt"), tbl);
        }
        public MonTypeTable(string monTypeTXT, Tbl tbl)
        {
        	CreateTable(monTypeTXT, tbl);
        }
        
        public void CreateTable(string monTypeTXT, Tbl tbl)
        {
            FileInfo f1 = new FileInfo(monTypeTXT);
            if (f1.Exists)
            {
            	StreamReader stream = new StreamReader(f1.OpenRead());
                try
                {
                    // Each column index starts at -1 so that a header name which is not found can
                    // be detected below.
                    int[] values = new int[(int)ColNames.Length];
                    for (int i=0; i < values.Length; i++) {
                        values[i] = -1;
                    }
                    int maxval = 0;
                    string line;
                    string[] arrline;
                    char[] sep = new char[] {'\t'};
                    
                    arrline = stream.ReadLine().Split(sep);//read headers
                    for (int i=0; i < arrline.Length; i++) {
                        // Header names are matched after lowercasing and trimming, so " Type " is
                        // accepted. If a name repeats, its last occurrence wins.
                        switch (arrline[i].ToLower().Trim()) {
                        case "type":
                            values[(int)ColNames.type] = i;
                            break;
                        case "strsing":
                            values[(int)ColNames.strsing] = i;
                            break;
                        case "strplur":
                            values[(int)ColNames.strplur] = i;
                            break;
                        }
                    }
                    // All three columns are required. maxval records the rightmost of them; for
                    // example, headers at 0, 4 and 5 give maxval = 5.
                    for (int i=0; i < values.Length; i++) {
                        if (values[i] < 0)
                            throw new ApplicationException("Header of MonType.txt not found or invalid");
                        else
                            maxval = Math.Max(maxval, values[i]);
                    }
                    
                    // rowIndex counts only the rows that are kept, so tableN keys run 0, 1, 2…
                    // without gaps.
                    int rowIndex = 0;
                    while ((line = stream.ReadLine()) != null)
                    {
                        // Splitting into at most maxval+2 parts keeps any text past the needed
                        // columns in one final part. A row must have more than maxval parts to
                        // reach every needed column; with maxval = 5 it needs at least 6 fields.
                        arrline = line.Split(sep, maxval+2);
                        if (arrline.Length > maxval && arrline[values[(int)ColNames.type]] != "") {
                            // Example: if the strplur key is missing from tbl but the strsing key
                            // is present, the singular text is used. If neither key is present,
                            // the type code itself is shown.
                            table[arrline[values[(int)ColNames.type]]] = tbl.table.ContainsKey(arrline[values[(int)ColNames.strplur]]) ?
                                tbl.table[arrline[values[(int)ColNames.strplur]]] :
                                    tbl.table.ContainsKey(arrline[values[(int)ColNames.strsing]]) ?
                                    tbl.table[arrline[values[(int)ColNames.strsing]]] :
                                        arrline[values[(int)ColNames.type]];
                            // A repeated type code overwrites its entry in table but still takes a
                            // new index in tableN.
                            tableN[rowIndex] = table[arrline[values[(int)ColNames.type]]];
                            rowIndex++;
                        }
                    }
                }
                finally
                {
                    // The reader is closed even when a header error is thrown.
                    stream.Close();
                }
            }else{
                throw new FileNotFoundException("Missing file: montype.txt");
            }
        }
    }
}
