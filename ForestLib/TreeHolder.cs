/*
 * TreeHolder keeps 26 Area objects, indexes 0 to 25, which every constructor creates before
 * anything else. They are filled either from the device, through the port string each Area uses,
 * by readAllAreas, or from a semicolon-separated file by loadFromFile. Saving walks the areas in
 * index order, so output is grouped by area.
 */
using System;
using System.Collections;
using System.IO;
using SpecialForm;
using ComProject;

namespace ForestLib {
    /// <summary>
    /// Class for holding all trees.
    /// </summary>
    public class TreeHolder {
        ArrayList areas;
        ProgressBarForm progressBar;
        string port;
        public bool valid = true;
        /// <summary>
        /// progressBar and port stay null here, yet readAllAreas uses both.
        /// </summary>
        public TreeHolder() {
            valid = true;
            areas = new ArrayList();
            createAreas();
        }

        public TreeHolder(ProgressBarForm progressBar, string port) {
            this.progressBar = progressBar;
            this.port = port;
            valid = true;
            areas = new ArrayList();
            createAreas();
        }

        /// <summary>
        /// Contructor that load all trees from a file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        public TreeHolder(string filename) {
            areas = new ArrayList();
            createAreas();
            try {

                loadFromFile(filename);
            } catch (ArgumentOutOfRangeException a) {
                throw a;
            }
        }

        /// <summary>
        /// Indexes outside 0 to 25 make ArrayList throw ArgumentOutOfRangeException.
        /// </summary>
        public Area getArea(int area) {
            return (Area)areas[area];
        }
        /// <summary>
        /// readNumber must run before readAllTrees, because it sets the count that bounds the tree
        /// loop. If the device gives no reply, it throws InvalidDataException and the remaining
        /// areas are skipped.
        /// </summary>
        public void readAllAreas() {
            for (int i = 0; i < 26; i++) {
                Area a = (Area)areas[i];
                a.readNumber();
                progressBar.increaseArea(a.getNumber());
                a.readAllTrees(progressBar);
            }
        }
        /// <summary>
        /// Helper method, creates all areas.
        /// </summary>
        private void createAreas() {
            // Area.ToString turns index i into the letter 'A' plus i, so 26 areas span A to Z.
            for (int i = 0; i < 26; i++)
                areas.Add(new Area(i, port));
        }

        /// <summary>
        /// Loads all areas/trees from a file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        private void loadFromFile(string filename) {
            StreamReader myStream;
            string line;
            string[] splitString;
            char[] charArray = { ';' };

            myStream = File.OpenText(filename);

            line = myStream.ReadLine();

            while (line != null) {
                try {
                    // The first field picks the area, so the line "2;15;..." goes to area 2,
                    // letter C.
                    splitString = line.Split(charArray);


                    ((Area)areas[Convert.ToInt32(splitString[0])]).addTree(splitString);
                    line = myStream.ReadLine();
                } catch (Exception a) {
                    // The reader is closed before rethrowing, and trees already added stay in
                    // their areas.
                    myStream.Close();
                    throw a;
                }
            }
            myStream.Close();
        }

        /// <summary>
        /// Saves all tree to file.
        /// </summary>
        /// <param name="output">The output.</param>
        public void saveToFile(Stream output) {
            for (int i = 0; i < 26; i++) {
                ((Area)areas[i]).saveToFile(output);
            }
        }

        public void saveToExcel(Stream output) {
            for (int i = 0; i < 26; i++) {
                ((Area)areas[i]).saveToExcel(output);
            }
        }
    }
}
