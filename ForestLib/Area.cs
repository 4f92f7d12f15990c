using System;
using System.Collections;
using System.IO;
using SpecialForm;
using ComProject;

namespace ForestLib {
    public class Area {
        ArrayList trees;
        int number;
        int area;
        int current;
        string port;
        public Area(int area, string port) {
            trees = new ArrayList();
            this.area = area;
            this.number = 0;
            this.current = 0;
            this.port = port;
        }

        /// <summary>
        /// Gets the letter of this area.
        /// </summary>
        /// <returns>The area letter.</returns>
        public override string ToString() {
            char[] areaChars = { 'A' };
            // Areas 0 to 25 map to the letters A to Z.
            areaChars[0] = (char)(areaChars[0] + area);
            return new string(areaChars);
        }

        /// <summary>
        /// Gets the tree for a specific number from the trees array.
        /// </summary>
        /// <param name="tree">The number of the tree.</param>
        /// <returns>A tree</returns>
        public Tree getTree(int tree) {
            if (tree < trees.Count)
                return (Tree)trees[tree];
            return null;
        }

        /// <summary>
        /// Index the current tree in the trees array.
        /// </summary>
        public void resetCurrent() {
            current = 0;
        }

        /// <summary>
        /// Walks the trees in list order from the index set by resetCurrent, then returns null once
        /// the end is reached.
        /// </summary>
        public Tree getNextTree() {
            if (current < trees.Count)
                return (Tree)trees[current++];
            else
                return null;
        }

        public void readNumber() {
            int checksum = 0;
            byte[] readBytes = new byte[7];
            readBytes[0] = 2;
            readBytes[1] = 2;
            readBytes[2] = 2;
            readBytes[3] = 78;
            // The check byte is the XOR of the command byte and the area byte.
            checksum ^= 78;
            checksum ^= area;
            readBytes[4] = (byte)area;
            readBytes[5] = (byte)checksum;
            readBytes[6] = 3;
            Communication c = new Communication(readBytes, port);
            byte[] message = c.getMessage();
            // Unlike a tree read, an area read with no reply throws.
            if (message == null)
                throw new System.IO.InvalidDataException();
            long highestIndex = message[1];
            highestIndex &= 3;
            if (highestIndex == 3)
                highestIndex = 768;
            else if (highestIndex == 2)
                highestIndex = 512;
            else if (highestIndex == 1)
                highestIndex = 256;
            highestIndex += message[2];
            // The reply holds the highest tree index, so one is added to get the count. Example:
            // high bits 2 and low byte 10 give 523.
            number = (int)highestIndex + 1;
        }
        /// <summary>
        /// Returns the size of the tree array.
        /// </summary>
        /// <returns>Size of three array.</returns>
        public int getSize() {
            return trees.Count;
        }

        /// <summary>
        /// Gets the number of trees.
        /// </summary>
        /// <returns>Number of trees.</returns>
        public int getNumber() {
            return this.number;
        }

        /// <summary>
        /// Check this area contains any trees.
        /// </summary>
        /// <returns>True if the area contains trees.</returns>
        public bool hasTrees() {
            if (trees.Count > 0)
                return true;
            return false;
        }
        public void readAllTrees(ProgressBarForm progressBar) {
            // Indexes 0 to number are requested, one more than the reported count. Null trees are
            // skipped as they come in.
            for (int i = 0; i < this.number + 1; i++) {
                Tree t = new Tree(i, area, port);
                if (!t.isNullTree()) {
                    trees.Add(t);
                    progressBar.increaseTree();
                }
            }
            cutNullTrees();
        }

        public void cutNullTrees() {
            // The index steps back after RemoveAt so the element that shifted into place is still
            // checked.
            for (int i = 0; i < trees.Count; i++) {
                if (((Tree)trees[i]).isNullTree()) {
                    trees.RemoveAt(i);
                    // The stored count drops with each null tree removed, so it stays in step with
                    // the list.
                    this.number--;
                    i--;
                }
            }
        }
        /// <summary>
        /// Adds a tree from a array string
        /// </summary>
        /// <param name="splitString">The array string.</param>
        public void addTree(string[] splitString) {
            try {
                trees.Add(new Tree(splitString));
            } catch (ArgumentOutOfRangeException a) {
                throw a;
            }
        }

        /// <summary>
        /// Prints all trees to a file.
        /// </summary>
        /// <param name="output">The output.</param>
        public void saveToFile(Stream output) {
            for (int i = 0; i < trees.Count; i++) {
                ((Tree)trees[i]).saveToFile(output);
            }
        }

        public void saveToExcel(Stream output) {
            for (int i = 0; i < trees.Count; i++) {
                ((Tree)trees[i]).saveToExcel(output);
            }

        }

        /// <summary>
        /// Gets the number of trees with rot
        /// </summary>
        /// <returns>Number of trees with rot</returns>
        public int getTreesWithRot() {
            int counter = 0;
            for (int i = 0; i < trees.Count; i++)
                if (((Tree)trees[i]).isRotten())
                    counter++;
            return counter;
        }

        /// <summary>
        /// Gets the number of trees in this area
        /// </summary>
        /// <returns>Number of trees in this area</returns>
        public int getTrees() {
            return trees.Count;
        }
        /// <summary>
        /// Counts the trees whose grade equals n.
        /// </summary>
        public int countNumbers(int n) {
            int counter = 0;
            for (int i = 0; i < trees.Count; i++)
                if (((Tree)trees[i]).hasSimplifiedValue(n))
                    counter++;
            return counter;
        }




    }
}
