using System;
using System.Collections;
using System.Collections.Generic;
using GalviRen;

namespace Bet.JellyPot {
    public class ImgInfoCol : IACol<ImgInfo> {

        //ukládá do seznamu      
        internal void Add(ImgInfo imgInfo) {
            _al.Add(imgInfo);            
        }
        
        internal void AddRange (ImgInfo[] imgInfos) {
            _al.AddRange(imgInfos);            
        }
                
        internal void SortBySize() {
            _al.Sort(new ImgInfoComparer()); 
        }

        internal ImgInfoCol() { 
            this._al = new List<ImgInfo>();
        }
        
        public ImgInfo GetBiggest() {
            // kdyz je kolekce prazdna, vrati null
            if (this.Count == 0)
                return null;
                
            SortBySize();

                                
            return this[0];
        }
        
        public ImgInfo GetNearest(int width) {
            ImgInfo ret = null;            
        
            // seradi velikosti (nejprve s puvodnim pomerem od nejvetsi, pak 
            // ostatni od nejvetsi)
            SortBySize();
            
            // priznak, ze byla nalezena dostatecne velka velikost s puvodnim 
            // pomerem
            bool bOrigRatioFound = false;
        
            // prochazi ve dvou prubezich
            foreach (ImgInfo ii in this) {
                // prvni prubeh, alespon jedna nalezena vetsi
                if (ii.isOrigRatio && ii.width >= width) {
                    ret = ii;
                    bOrigRatioFound = true;                
                }
                
                // konec prvniho prubehu, pokud byla nalezena, dal se nehleda
                if (!ii.isOrigRatio & bOrigRatioFound) 
                    break;
                
                // druhy prubeh, alespon jedna vetsi
                if (!ii.isOrigRatio && ii.width >= width) 
                    ret = ii;                
            } 
        
            // pokud neni vetsi, bere nejvetsi
            if (ret == null)
                ret = GetBiggest();

            return ret;
        }
        
        protected class ImgInfoComparer : IComparer<ImgInfo> {
        
            [HasTest("T1")]
            public int Compare (ImgInfo a, ImgInfo b) {
                // polozky s puvodnim pomerem jsou vzdy pred ostatnimi
                if (a.isOrigRatio && !b.isOrigRatio)
                    return -1;
                    
                if (!a.isOrigRatio && b.isOrigRatio)
                    return 1;   

                // prvni prubeh, razeni podle sirky sestupne              
                if (a.isOrigRatio && b.isOrigRatio) {
                    if (a.width < b.width)
                        return 1;
                    if (a.width > b.width) 
                         return -1;
                    return 0;
                }
                    
                // druhy prubeh, porovnani obsahu
                if (((long)a.width * (long)a.height) < ((long)b.width * (long)b.height))
                    return 1;
                if (((long)a.width * (long)a.height) > ((long)b.width * (long)b.height)) 
                     return -1;
                return 0;
                     
            }
        }
    }
}
