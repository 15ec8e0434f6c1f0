using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Net;
using System.IO;
using System.Web;
using Microsoft.Win32;
using System.Collections.Generic;

namespace TelneNix {
    /// <summary>
    /// Builds the help documents from the current application's string resources, so it needs a
    /// running Application and must be called on its UI thread. Each call returns a new document.
    /// </summary>
    class Strings {

        /// <summary>
        /// Gets the flowdocument containng string resource
        /// </summary>
        /// <returns>A flowdocument</returns>
        public static FlowDocument getManualMode() {
            //Define flowdocument
            FlowDocument document = new FlowDocument();
            //Define seciton for flowdocument
            System.Windows.Documents.Section secondSection = new System.Windows.Documents.Section();
            //Set margin corectlly
            secondSection.Padding = secondSection.Margin = new Thickness(5);
            //Create first paragrapg
            Paragraph para_1 = new Paragraph(new Run((string)Application.Current.Resources["txt_ManualMode_para1"]));
            //Set indent
            para_1.TextIndent = -30.0;
            // The negative first-line indent together with a left margin of 30 gives a hanging
            // indent: the first line starts at 0 and wrapped lines start at 30.
            para_1.Margin = new Thickness(30, 0, 0, 0);
            //Create new list
            System.Windows.Documents.List list = new System.Windows.Documents.List();
            //Set list
            list.Margin = new Thickness(30, 10, 0, 0);
            list.MarkerOffset = 25;
            list.MarkerStyle = TextMarkerStyle.Disc;
            // StartIndex has no effect on disc markers; it only matters if the style is changed to
            // a numbered one.
            list.StartIndex = 1;
            //Create 3 different paragraph for add to list (3 bullets)
            ListItem listItem = new ListItem(new Paragraph(new Run((string)Application.Current.Resources["txt_ManualMode_para1_b1"])));
            ListItem listItem2 = new ListItem(new Paragraph(new Run((string)Application.Current.Resources["txt_ManualMode_para1_b2"])));
            ListItem listItem3 = new ListItem(new Paragraph(new Run((string)Application.Current.Resources["txt_ManualMode_para1_b3"])));
            //Add items to list
            list.ListItems.Add(listItem);
            list.ListItems.Add(listItem2);
            list.ListItems.Add(listItem3);
            //Create paragraph 2
            Paragraph para_2 = new Paragraph(new Run((string)Application.Current.Resources["txt_ManualMode_para2"]));
            //Create paragraph 3
            Paragraph para_3 = new Paragraph(new Run((string)Application.Current.Resources["txt_ManualMode_para3"]));
            //Set indentation
            para_3.TextIndent = -30.0;
            para_3.Margin = new Thickness(30, 0, 0, 0);
            //Create new list
            System.Windows.Documents.List list2 = new System.Windows.Documents.List();
            //Set list
            list2.Margin = new Thickness(30, 10, 0, 0);
            list2.MarkerOffset = 25;
            // This list restarts at 1 because it is a separate step list from the bullets above.
            list2.MarkerStyle = TextMarkerStyle.Decimal;
            list2.StartIndex = 1;
            //Create 3 different paragraph for add to list2 (3 numbered items)
            ListItem listItem4 = new ListItem(new Paragraph(new Run((string)Application.Current.Resources["txt_ManualMode_para3_l1"])));
            ListItem listItem5 = new ListItem(new Paragraph(new Run((string)Application.Current.Resources["txt_ManualMode_para3_l2"])));
            ListItem listItem6 = new ListItem(new Paragraph(new Run((string)Application.Current.Resources["txt_ManualMode_para3_l3"])));
            //Add items to list
            list2.ListItems.Add(listItem4);
            list2.ListItems.Add(listItem5);
            list2.ListItems.Add(listItem6);
            //Create paragraph 4
            Paragraph para_4 = new Paragraph(new Run((string)Application.Current.Resources["txt_ManualMode_para4"]));
            //Add blocks to section
            secondSection.Blocks.Add(para_1);
            // Blocks render in the order they are added, so this order is the reading order of the
            // help text.
            secondSection.Blocks.Add(list);
            secondSection.Blocks.Add(para_2);
            secondSection.Blocks.Add(para_3);
            secondSection.Blocks.Add(list2);
            secondSection.Blocks.Add(para_4);
            //Add section to document
            document.Blocks.Add(secondSection);
            //Return document
            return document;
        }

        /// <summary>
        /// Gets the flowdocument containng string resource
        /// </summary>
        /// <returns>A flowdocument</returns>
        public static FlowDocument getButtonPage() {
            //Define flowdocument
            FlowDocument document = new FlowDocument();
            //Define seciton for flowdocument
            System.Windows.Documents.Section secondSection = new System.Windows.Documents.Section();
            //Set margin corectlly
            secondSection.Padding = secondSection.Margin = new Thickness(5);
            //Create text for paragraph
            Paragraph para_1 = new Paragraph(new Run((string)Application.Current.Resources["txt_ManualModeButtonPage_para1"]));
            //Add do section
            secondSection.Blocks.Add(para_1);
            //Create list
            System.Windows.Documents.List list1 = new System.Windows.Documents.List();
            //Set marker offset
            list1.MarkerOffset = 25;
            //Set marker style and starting index
            list1.MarkerStyle = TextMarkerStyle.Decimal;
            list1.StartIndex = 1;
            //Create list items
            ListItem listItem1 = new ListItem(new Paragraph(new Run((string)Application.Current.Resources["txt_ManualModeButtonPage_para2"])));
            ListItem listItem2 = new ListItem(new Paragraph(new Run((string)Application.Current.Resources["txt_ManualModeButtonPage_para3"])));
            ListItem listItem3 = new ListItem(new Paragraph(new Run((string)Application.Current.Resources["txt_ManualModeButtonPage_para4"])));
            //Add items
            list1.ListItems.Add(listItem1);
            list1.ListItems.Add(listItem2);
            list1.ListItems.Add(listItem3);
            //Add list to section
            secondSection.Blocks.Add(list1);
            //Create list
            list1 = new System.Windows.Documents.List();
            //Set marker style
            list1.MarkerOffset = 25;
            // The lettered sub-list is indented by 30 so it reads as sub-steps under the third
            // numbered item.
            list1.MarkerStyle = TextMarkerStyle.LowerLatin;
            list1.StartIndex = 1;
            list1.Margin = new Thickness(30, 0, 0, 0);
            //Create list items
            ListItem listItem4 = new ListItem(new Paragraph(new Run((string)Application.Current.Resources["txt_ManualModeButtonPage_para5"])));
            ListItem listItem5 = new ListItem(new Paragraph(new Run((string)Application.Current.Resources["txt_ManualModeButtonPage_para6"])));
            //Add items
            list1.ListItems.Add(listItem4);
            list1.ListItems.Add(listItem5);
            //Add list to section
            secondSection.Blocks.Add(list1);
            //Create list
            list1 = new System.Windows.Documents.List();
            //Set marker style
            list1.MarkerOffset = 25;
            list1.MarkerStyle = TextMarkerStyle.Decimal;
            // The numbering starts at 4 to continue the three decimal items above across the
            // lettered sub-list. If items are added to or removed from the first list, this index
            // must change with them.
            list1.StartIndex = 4;
            //Create list items
            ListItem listItem6 = new ListItem(new Paragraph(new Run((string)Application.Current.Resources["txt_ManualModeButtonPage_para7"])));
            ListItem listItem7 = new ListItem(new Paragraph(new Run((string)Application.Current.Resources["txt_ManualModeButtonPage_para8"])));
            ListItem listItem8 = new ListItem(new Paragraph(new Run((string)Application.Current.Resources["txt_ManualModeButtonPage_para9"])));
            ListItem listItem9 = new ListItem(new Paragraph(new Run((string)Application.Current.Resources["txt_ManualModeButtonPage_para10"])));
            //Add items
            list1.ListItems.Add(listItem6);
            list1.ListItems.Add(listItem7);
            list1.ListItems.Add(listItem8);
            list1.ListItems.Add(listItem9);
            //Add list to section
            secondSection.Blocks.Add(list1);
            //Add paragraph 2
            Paragraph para_2 = new Paragraph(new Run((string)Application.Current.Resources["txt_ManualModeButtonPage_para11"]));
            //Add to section
            secondSection.Blocks.Add(para_2);
            //Add section to document
            document.Blocks.Add(secondSection);
            //Return document
            return document;
        }

        /// <summary>
        /// Inside Strings this nested type hides System.IO.FileInfo, so the plain name FileInfo
        /// here means this class. Use the full name to reach the System.IO type.
        /// </summary>
        public class FileInfo {
            public string tableName;
            public string filename_columnname;
            public string fileURL_columnname;
            public string filePath;
            public int rowID;
            /// <summary>
            /// Nullable, so this field has three states: true, false and not set.
            /// </summary>
            public bool? updated;
        }

        /// <summary>
        /// Returns true only when a download finished during this call. It returns false for an
        /// empty url, for a file that already exists, or when the download throws.
        /// </summary>
        public bool getAllUpdateFiles(string url, string product, string release) {
            bool return_value = false;
            //Check if url failed
            if (url != "") {
                //Create correct path
                string batPath = System.Environment.CurrentDirectory + @"\UpdateFiles\" + product + @"\" + release;
                // The file is named after the release, inside the product's release folder.
                string filepath = batPath + @"\" + release;
                //If the directory dosent excist
                if (!System.IO.Directory.Exists(batPath)) {
                    //Create directory
                    System.IO.Directory.CreateDirectory(batPath);
                }
                //If the file dosent exists
                if (!System.IO.File.Exists(filepath)) {
                    //try download it
                    try {
                        //Create webclient
                        using (WebClient wc = new WebClient()) {
                            //Download the file
                            wc.DownloadFile(url, filepath);
                            // Set only after DownloadFile returns, so a failed or partial download
                            // never reports success.
                            return_value = true;
                        }
                    } catch (Exception) {
                        //If somethign failed then return false.
                        return_value = false;
                    }
                }
            }
            // Exceptions from creating the directory are not caught here and reach the caller.
            return return_value;
        }
    }
}
