/*
 * Sets up the editor's MDI container window: it gives its key and search fields their first
 * values, reads the SectionBreak option, then builds eight top-level menus. Each menu entry comes
 * from CreateMenuItem, which receives a caption, a shortcut string, the shared menuItem_Click
 * handler and a two-word frame/child, speak/silent tag. The menus are attached to one strip, which
 * becomes the form's MainMenuStrip, and the Window menu also serves as the list of open MDI
 * children. Layout stays suspended while the controls are built. Afterwards, options decide
 * whether the window maximizes when first shown, and the current directory may move to the folder
 * named in the active compiler's ini file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Brinotia;

namespace EdSharp
{
public partial class MdiFrame : Form
{
    /// <summary>
    /// All setup happens here in a fixed order: field values first, then the SectionBreak option,
    /// then the menus and status bar while layout is suspended, then form properties and Shown
    /// handlers, and last the working-directory switch.
    /// </summary>
    public MdiFrame()
    {
        // The string fields start as empty strings rather than null, so calls such as Length or
        // Equals on them cannot throw before they are first given a real value.
        LastDescription = "";
        // KeyDescriber and FindWithRegExp are set false explicitly even though that is the bool
        // default, so the whole starting state can be read in one place.
        KeyDescriber = false;
        KeyString = "";
        KeyRepeat = 0;
        // KeyIndex starts at -1, which lies below every non-negative position, while KeyRepeat
        // starts at 0 and KeyString starts empty, so the three key fields begin in one consistent
        // empty state.
        KeyIndex = -1;
        FindWithRegExp = false;

        // bCommandComplete starts true, unlike the other flags here, which start false; if this
        // line were removed the field would fall back to false.
        this.bCommandComplete = true;

        // The field is read here before it is reassigned, so the second argument to ReadOption is
        // whatever the field held on entry. That is either a field initializer, because C# runs
        // initializers before the constructor body, or the type's default. The string that comes
        // back passes through Util.Literalize before it is stored.
        this.SectionBreak = Util.Literalize(App.ReadOption("SectionBreak", this.SectionBreak));

        // Suspending layout stops the form from recalculating its layout as each control and menu
        // is added. The matching ResumeLayout further down has to run, or the form's layout stays
        // suspended.
        this.SuspendLayout();

        //
        // Create form
        //

        this.IsMdiContainer = true;
        // The strip is created first because every top-level menu is attached to it later with one
        // AddRange call, and it is used again for MainMenuStrip and MdiWindowListItem.
        this.menuMain = CreateMainMenu();
        // MenuBar is the role reported to accessibility clients such as screen readers, so the
        // strip is presented as the application's menu bar rather than as a generic tool strip.
        this.menuMain.AccessibleRole = System.Windows.Forms.AccessibleRole.MenuBar;

        // Every menu is built in the same three steps: create the top-level item, create its
        // entries with CreateMenuItem, then attach them with a single AddRange. An entry that is
        // created but left out of that array exists yet never shows in any menu.
        this.menuFile = CreateMenu("&File");
        // The arguments are the caption, where & marks the access key; the shortcut, written as
        // modifier and key names joined by + using System.Windows.Forms.Keys member names such as
        // D7 or OemQuestion; the click handler; and a two-word tag. Every entry in this
        // constructor uses menuItem_Click, so that handler has to tell commands apart by their
        // sender, not by which delegate fired.
        this.menuFileNew = CreateMenuItem("&New", "Control+N", new EventHandler(menuItem_Click), "frame speak");
        this.menuFileNewFromClipboard = CreateMenuItem("New from Clipboard", "Control+Shift+N", new EventHandler(menuItem_Click), "frame speak");
        this.menuFileOpen = CreateMenuItem("&Open ...", "Control+O", new EventHandler(menuItem_Click), "frame speak");
        this.menuFileOpenOtherFormat = CreateMenuItem("Open Other Format ...", "Control+Shift+O", new EventHandler(menuItem_Click), "frame speak");
        // The tag's first word is always frame or child and its second is speak or silent. Here
        // Open Again carries child while the Open entries just above carry frame. How these words
        // are interpreted is left to CreateMenuItem and menuItem_Click, so a new entry should copy
        // an existing tag letter for letter.
        this.menuFileOpenAgain = CreateMenuItem("Open Again", "Alt+O", new EventHandler(menuItem_Click), "child speak");
        this.menuFileRecent = CreateMenuItem("Recent Files ...", "Alt+R", new EventHandler(menuItem_Click), "frame silent");
        this.menuFileSetFavorite = CreateMenuItem("Set Favorite", "Control+&L", new EventHandler(menuItem_Click), "child speak");
        this.menuFileClearFavorite = CreateMenuItem("Clear Favorite", "Control+Shift+L", new EventHandler(menuItem_Click), "child speak");
        this.menuFileListFavorites = CreateMenuItem("List Favorites ...", "Alt+L", new EventHandler(menuItem_Click), "frame silent");
        this.menuFileFind = CreateMenuItem("File Find ...", "Alt+Shift+F", new EventHandler(menuItem_Click), "frame speak");
        this.menuFileSave = CreateMenuItem("&Save", "Control+S", new EventHandler(menuItem_Click), "child speak");
        this.menuFileSaveAs = CreateMenuItem("Save &As ...", "Control+Shift+S", new EventHandler(menuItem_Click), "child silent");
        this.menuFileSaveCopy = CreateMenuItem("Save Copy ...", "Alt+Shift+S", new EventHandler(menuItem_Click), "child speak");
        this.menuFileExport = CreateMenuItem("Export Format ...", "Alt+Shift+E", new EventHandler(menuItem_Click), "child silent");
        this.menuFileRename = CreateMenuItem("Rename ...", "Alt+Shift+R", new EventHandler(menuItem_Click), "child silent");
        this.menuFileProperties = CreateMenuItem("Properties", "Alt+Enter", new EventHandler(menuItem_Click), "child speak");
        this.menuFileMailBody = CreateMenuItem("&Mail Body ...", "Control+M", new EventHandler(menuItem_Click), "child speak");
        this.menuFileMailAttach = CreateMenuItem("Mail Attachment ...", "Control+Shift+M", new EventHandler(menuItem_Click), "child speak");
        this.menuFilePrint = CreateMenuItem("&Print", "Control+P", new EventHandler(menuItem_Click), "child silent");
        this.menuFileRun = CreateMenuItem("Run", "F5", new EventHandler(menuItem_Click), "child speak");
        this.menuFileCurrentWindows = CreateMenuItem("Current Windows ...", "F4", new EventHandler(menuItem_Click), "frame silent");
        this.menuFileClose = CreateMenuItem("&Close Window", "Control+F4", new EventHandler(menuItem_Click), "child speak");
        this.menuFileCloseAllButCurrentWindow = CreateMenuItem("Close All but Current Window", "Control+Shift+F4", new EventHandler(menuItem_Click), "child speak");
        this.menuFileExit = CreateMenuItem("&E&xit EdSharp", "Alt+F4", new EventHandler(menuItem_Click), "frame speak");
        // The order of this array, not the order of the assignments above, sets the order in which
        // entries appear in the File drop-down. AddRange appends after any items already present.
        this.menuFile.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuFileNew,
            this.menuFileNewFromClipboard,
            this.menuFileOpen,
            this.menuFileOpenOtherFormat,
            this.menuFileOpenAgain,
            this.menuFileRecent,
            this.menuFileSetFavorite,
            this.menuFileClearFavorite,
            this.menuFileListFavorites,
            this.menuFileFind,
            this.menuFileSave,
            this.menuFileSaveAs,
            this.menuFileSaveCopy,
            this.menuFileExport,
            this.menuFileRename,
            this.menuFileProperties,
            this.menuFileMailBody,
            this.menuFileMailAttach,
            this.menuFilePrint,
            this.menuFileRun,
            this.menuFileCurrentWindows,
            this.menuFileClose,
            this.menuFileCloseAllButCurrentWindow,
            this.menuFileExit
        });

        // The Edit menu holds clipboard, selection, undo, case, line-joining, indentation and
        // formatting commands, all built in the same way as the File entries.
        this.menuEdit = CreateMenu("&Edit");
        // Many shortcuts come in pairs where adding Shift gives the opposite or a variant action.
        // For example, Control+A selects all and Control+Shift+A unselects all, and Control+Z and
        // Control+Shift+Z do the same for undo and redo.
        this.menuEditSelectAll = CreateMenuItem("Select &All", "Control+A", new EventHandler(menuItem_Click), "child speak");
        this.menuEditUnselectAll = CreateMenuItem("Unselect All", "Control+Shift+A", new EventHandler(menuItem_Click), "child speak");
        this.menuEditCopy = CreateMenuItem("&Copy", "Control+C", new EventHandler(menuItem_Click), "child speak");
        this.menuEditCopyAppend = CreateMenuItem("Copy Append", "Alt+C", new EventHandler(menuItem_Click), "child speak");
        this.menuEditCopyRichText = CreateMenuItem("Copy Rich Text", "Control+Shift+C", new EventHandler(menuItem_Click), "child speak");
        this.menuEditCut = CreateMenuItem("Cut", "Control+&X", new EventHandler(menuItem_Click), "child speak");
        this.menuEditCutAppend = CreateMenuItem("Cut Append", "Alt+X", new EventHandler(menuItem_Click), "child speak");
        this.menuEditPaste = CreateMenuItem("Paste", "Control+&V", new EventHandler(menuItem_Click), "child speak");
        this.menuEditPasteFile = CreateMenuItem("Paste File ...", "Control+Shift+V", new EventHandler(menuItem_Click), "child speak");
        this.menuEditUndo = CreateMenuItem("Undo", "Control+&Z", new EventHandler(menuItem_Click), "child speak");
        this.menuEditRedo = CreateMenuItem("Redo", "Control+Shift+Z", new EventHandler(menuItem_Click), "child speak");
        this.menuEditStartSelection = CreateMenuItem("Start Selection", "F8", new EventHandler(menuItem_Click), "child speak");
        this.menuEditCompleteSelection = CreateMenuItem("Complete Selection", "Shift+F8", new EventHandler(menuItem_Click), "child speak");
        this.menuEditReselect = CreateMenuItem("Reselect", "Control+Shift+F8", new EventHandler(menuItem_Click), "child speak");
        this.menuEditCopyAll = CreateMenuItem("Copy All", "Control+F8", new EventHandler(menuItem_Click), "child speak");
        this.menuEditSelectChunk = CreateMenuItem("Select Chunk", "Control+Space", new EventHandler(menuItem_Click), "child silent");
        this.menuEditAppendFromClipboard = CreateMenuItem("Append from Clipboard", "Alt+D7", new EventHandler(menuItem_Click), "child silent");
        this.menuEditQuote = CreateMenuItem("&Quote", "Control+Q", new EventHandler(menuItem_Click), "child speak");
        this.menuEditUnquote = CreateMenuItem("Unquote", "Control+Shift+Q", new EventHandler(menuItem_Click), "child speak");
        this.menuEditUpperCase = CreateMenuItem("&Upper Case", "Control+U", new EventHandler(menuItem_Click), "child speak");
        this.menuEditLowerCase = CreateMenuItem("Lower Case", "Control+Shift+U", new EventHandler(menuItem_Click), "child speak");
        this.menuEditProperCase = CreateMenuItem("Proper Case", "Alt+U", new EventHandler(menuItem_Click), "child speak");
        this.menuEditSwapCase = CreateMenuItem("Swap Case", "Alt+Shift+U", new EventHandler(menuItem_Click), "child speak");
        this.menuEditYieldEncoding = CreateMenuItem("Yield Encoding", "Alt+Shift+Y", new EventHandler(menuItem_Click), "child silent");
        this.menuEditJoinLines = CreateMenuItem("Join Lines", "Control+Shift+J", new EventHandler(menuItem_Click), "child speak");
        this.menuEditHardLineBreak = CreateMenuItem("Hard Line Break ...", "Control+Shift+H", new EventHandler(menuItem_Click), "child silent");
        // The four entries from here through Outdent use Enter and Tab with at most Shift added,
        // unlike most entries, which need Control or Alt.
        this.menuEditEnterNewLine = CreateMenuItem("Enter New Line", "Enter", new EventHandler(menuItem_Click), "child silent");
        this.menuEditIndentNewLine = CreateMenuItem("Indent New Line", "Shift+Enter", new EventHandler(menuItem_Click), "child silent");
        this.menuEditIndentNewLinePrior = CreateMenuItem("Indent New Line Prior", "Alt+Shift+Enter", new EventHandler(menuItem_Click), "child speak");
        this.menuEditIndent = CreateMenuItem("Indent", "Tab", new EventHandler(menuItem_Click), "child silent");
        this.menuEditOutdent = CreateMenuItem("Outdent", "Shift+Tab", new EventHandler(menuItem_Click), "child silent");
        this.menuEditAlign = CreateMenuItem("Align", "Alt+Shift+A", new EventHandler(menuItem_Click), "child speak");
        this.menuEditIndentMode = CreateMenuItem("Indent Mode", "Alt+Shift+I", new EventHandler(menuItem_Click), "child speak");
        this.menuEditJustify = CreateMenuItem("Justify ...", "Alt+Shift+J", new EventHandler(menuItem_Click), "child silent");
        this.menuEditStyle = CreateMenuItem("Style ...", "Alt+Shift+OemQuestion", new EventHandler(menuItem_Click), "child silent");
        this.menuEditBaseline = CreateMenuItem("Baseline ...", "Alt+Shift+D6", new EventHandler(menuItem_Click), "child silent");
        this.menuEditSetSelectionFont = CreateMenuItem("Set Selection Font ...", "Alt+Shift+OemMinus", new EventHandler(menuItem_Click), "child speak");
        // As in File, this array's order is the order shown in the Edit drop-down.
        this.menuEdit.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuEditSelectAll,
            this.menuEditUnselectAll,
            this.menuEditCopy,
            this.menuEditCopyAppend,
            this.menuEditCopyRichText,
            this.menuEditCut,
            this.menuEditCutAppend,
            this.menuEditPaste,
            this.menuEditPasteFile,
            this.menuEditUndo,
            this.menuEditRedo,
            this.menuEditStartSelection,
            this.menuEditCompleteSelection,
            this.menuEditReselect,
            this.menuEditCopyAll,
            this.menuEditSelectChunk,
            this.menuEditAppendFromClipboard,
            this.menuEditQuote,
            this.menuEditUnquote,
            this.menuEditUpperCase,
            this.menuEditLowerCase,
            this.menuEditProperCase,
            this.menuEditSwapCase,
            this.menuEditYieldEncoding,
            this.menuEditJoinLines,
            this.menuEditHardLineBreak,
            this.menuEditEnterNewLine,
            this.menuEditIndentNewLine,
            this.menuEditIndentNewLinePrior,
            this.menuEditIndent,
            this.menuEditOutdent,
            this.menuEditAlign,
            this.menuEditIndentMode,
            this.menuEditJustify,
            this.menuEditStyle,
            this.menuEditBaseline,
            this.menuEditSetSelectionFont
        });

        // The Delete menu gathers the replace commands with deletion by line, paragraph, direction
        // and file.
        this.menuDelete = CreateMenu("&Delete");
        // Plain replace uses Control+R and the regular-expression form adds Shift, matching the
        // pairing used elsewhere in the menus.
        this.menuDeleteReplaceRegular = CreateMenuItem("&Replace ...", "Control+R", new EventHandler(menuItem_Click), "child silent");
        this.menuDeleteReplaceWithRegExp = CreateMenuItem("Replace with Regular Expression ...", "Control+Shift+R", new EventHandler(menuItem_Click), "child silent");
        this.menuDeleteHardLine = CreateMenuItem("Delete Hard Line", "Control+D", new EventHandler(menuItem_Click), "child silent");
        this.menuDeleteParagraph = CreateMenuItem("Delete Paragraph", "Control+Shift+D", new EventHandler(menuItem_Click), "child silent");
        this.menuDeleteLine = CreateMenuItem("Delete Line", "Alt+Back", new EventHandler(menuItem_Click), "child silent");
        this.menuDeleteRight = CreateMenuItem("Delete Right", "Control+Shift+Delete", new EventHandler(menuItem_Click), "child silent");
        this.menuDeleteLeft = CreateMenuItem("Delete Left", "Control+Shift+Back", new EventHandler(menuItem_Click), "child silent");
        this.menuDeleteDown = CreateMenuItem("Delete Down", "Alt+Shift+Delete", new EventHandler(menuItem_Click), "child speak");
        this.menuDeleteUp = CreateMenuItem("Delete Up", "Alt+Shift+Back", new EventHandler(menuItem_Click), "child speak");
        this.menuDeleteFile = CreateMenuItem("Delete File", "Alt+Shift+D", new EventHandler(menuItem_Click), "child speak");
        this.menuDeleteTrimBlanks = CreateMenuItem("Trim Blanks", "Control+Shift+Enter", new EventHandler(menuItem_Click), "child speak");
        // This array is typed ToolStripMenuItem[] rather than ToolStripItem[]. C# array covariance
        // lets it pass where ToolStripItem[] is expected, so the effect is the same as in the
        // other menus.
        this.menuDelete.DropDownItems.AddRange(new ToolStripMenuItem[] {
            this.menuDeleteReplaceRegular,
            this.menuDeleteReplaceWithRegExp,
            this.menuDeleteHardLine,
            this.menuDeleteParagraph,
            this.menuDeleteLine,
            this.menuDeleteRight,
            this.menuDeleteLeft,
            this.menuDeleteDown,
            this.menuDeleteUp,
            this.menuDeleteFile,
            this.menuDeleteTrimBlanks
        });

        // Navigate is second in size only to Misc. Most of its entries come in Next/Prior or
        // Forward/Reverse pairs, where the reverse direction usually adds Shift, as with F3 and
        // Shift+F3.
        this.menuNavigate = CreateMenu("&Navigate");
        this.menuNavigateForwardFind = CreateMenuItem("Forward &Find ...", "Control+F", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateReverseFind = CreateMenuItem("Reverse Find ...", "Control+Shift+F", new EventHandler(menuItem_Click), "child silent");
        // Plain finds use Control+F and Control+Shift+F, while the regular-expression forms move
        // to Control+F3 and Control+Shift+F3. The at-cursor and again forms then use Alt+F3, plain
        // F3 and their Shift variants.
        this.menuNavigateForwardFindWithRegExp = CreateMenuItem("Forward Find with Regular Expression ...", "Control+F3", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateReverseFindWithRegExp = CreateMenuItem("Reverse Find with Regular Expression ...", "Control+Shift+F3", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateForwardFindAtCursor = CreateMenuItem("Forward Find at Cursor", "Alt+F3", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateReverseFindAtCursor = CreateMenuItem("Reverse Find at Cursor", "Alt+Shift+F3", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateForwardFindAgain = CreateMenuItem("Forward Find Again", "F3", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateReverseFindAgain = CreateMenuItem("Reverse Find Again", "Shift+F3", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateJumpToLine = CreateMenuItem("&Jump to Line ...", "Control+J", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateJumpToLineAgain = CreateMenuItem("Jump to Line Again", "Alt+J", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateGoToPercent = CreateMenuItem("&Go to Percent ...", "Control+G", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateGoToPercentAgain = CreateMenuItem("Go to Percent Again", "Alt+G", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateGoToPart = CreateMenuItem("Go to Part", "Alt+Shift+G", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateSetBookmark = CreateMenuItem("Set Bookmar&k", "Control+K", new EventHandler(menuItem_Click), "child speak");
        this.menuNavigateClearBookmark = CreateMenuItem("Clear Bookmark", "Control+Shift+K", new EventHandler(menuItem_Click), "child speak");
        this.menuNavigateGoToBookmark = CreateMenuItem("Go to Bookmark", "Alt+K", new EventHandler(menuItem_Click), "child speak");
        this.menuNavigateHomeCharacter = CreateMenuItem("Home Character", "Alt+Home", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateEndCharacter = CreateMenuItem("End Character", "Alt+End", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateStartTag = CreateMenuItem("Start Tag", "Control+Shift+Oemcomma", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateEndTag = CreateMenuItem("End Tag", "Control+Shift+OemPeriod", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateNextJustify = CreateMenuItem("Next Alignment", "Control+OemCloseBrackets", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigatePriorJustify = CreateMenuItem("Prior Alignment", "Control+OemOpenBrackets", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateNextStyle = CreateMenuItem("Next Style", "Control+OemQuestion", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigatePriorStyle = CreateMenuItem("Prior Style", "Control+Shift+OemQuestion", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateNextBaseline = CreateMenuItem("Next Baseline", "Control+D6", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigatePriorBaseline = CreateMenuItem("Prior Baseline", "Control+Shift+D6", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateNextFont = CreateMenuItem("Next Font", "Control+OemMinus", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigatePriorFont = CreateMenuItem("Prior Font", "Control+Shift+OemMinus", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateRightBrace = CreateMenuItem("Right Brace", "Control+Shift+OemCloseBrackets", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateLeftBrace = CreateMenuItem("Left Brace", "Control+Shift+OemOpenBrackets", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateNextBlock = CreateMenuItem("Next Block", "Control+B", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigatePriorBlock = CreateMenuItem("Prior Block", "Control+Shift+B", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateNextIndent = CreateMenuItem("Next Indent", "Control+I", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigatePriorIndent = CreateMenuItem("Prior Indent", "Control+Shift+I", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateNextChunk = CreateMenuItem("Next Chunk", "Alt+Right", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigatePriorChunk = CreateMenuItem("Prior Chunk", "Alt+Left", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateNextSentence = CreateMenuItem("Next Sentence", "Alt+Down", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigatePriorSentence = CreateMenuItem("Prior Sentence", "Alt+Up", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateNextParagraph = CreateMenuItem("Next Paragraph", "Control+Down", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigatePriorParagraph = CreateMenuItem("Prior Paragraph", "Control+Up", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateNextPart = CreateMenuItem("Next Part", "Alt+PageDown", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigatePriorPart = CreateMenuItem("Prior Part", "Alt+PageUp", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateNextSection = CreateMenuItem("Next Section", "Control+PageDown", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigatePriorSection = CreateMenuItem("Prior Section", "Control+PageUp", new EventHandler(menuItem_Click), "child silent");
        // Go to Section, Go to Contents and the bookmark and start-of-selection entries are the
        // only entries in this menu tagged speak; the rest are silent.
        this.menuNavigateGoToSection = CreateMenuItem("Go to Section", "F6", new EventHandler(menuItem_Click), "child speak");
        this.menuNavigateGoToContents = CreateMenuItem("Go to Contents", "Shift+F6", new EventHandler(menuItem_Click), "child speak");
        this.menuNavigateSearchForTopic = CreateMenuItem("Search for Topic ...", "Control+F6", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateSearchForTopicAgain = CreateMenuItem("Search for Topic Again", "Alt+F6", new EventHandler(menuItem_Click), "child silent");
        this.menuNavigateGoToStartOfSelection = CreateMenuItem("Go to Start of Selection", "Alt+Shift+F8", new EventHandler(menuItem_Click), "child speak");
        // This array does not follow the creation order above around the brace and block entries,
        // so the drop-down lists Right Brace, Next Block, Prior Block and then Left Brace.
        this.menuNavigate.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuNavigateForwardFind,
            this.menuNavigateReverseFind,
            this.menuNavigateForwardFindWithRegExp,
            this.menuNavigateReverseFindWithRegExp,
            this.menuNavigateForwardFindAtCursor,
            this.menuNavigateReverseFindAtCursor,
            this.menuNavigateForwardFindAgain,
            this.menuNavigateReverseFindAgain,
            this.menuNavigateJumpToLine,
            this.menuNavigateJumpToLineAgain,
            this.menuNavigateGoToPercent,
            this.menuNavigateGoToPercentAgain,
            this.menuNavigateGoToPart,
            this.menuNavigateSetBookmark,
            this.menuNavigateClearBookmark,
            this.menuNavigateGoToBookmark,
            this.menuNavigateHomeCharacter,
            this.menuNavigateEndCharacter,
            this.menuNavigateStartTag,
            this.menuNavigateEndTag,
            this.menuNavigateNextJustify,
            this.menuNavigatePriorJustify,
            this.menuNavigateNextStyle,
            this.menuNavigatePriorStyle,
            this.menuNavigateNextBaseline,
            this.menuNavigatePriorBaseline,
            this.menuNavigateNextFont,
            this.menuNavigatePriorFont,
            this.menuNavigateRightBrace,
            this.menuNavigateNextBlock,
            this.menuNavigatePriorBlock,
            this.menuNavigateLeftBrace,
            this.menuNavigateNextIndent,
            this.menuNavigatePriorIndent,
            this.menuNavigateNextChunk,
            this.menuNavigatePriorChunk,
            this.menuNavigateNextSentence,
            this.menuNavigatePriorSentence,
            this.menuNavigateNextParagraph,
            this.menuNavigatePriorParagraph,
            this.menuNavigateNextPart,
            this.menuNavigatePriorPart,
            this.menuNavigateNextSection,
            this.menuNavigatePriorSection,
            this.menuNavigateGoToSection,
            this.menuNavigateGoToContents,
            this.menuNavigateSearchForTopic,
            this.menuNavigateSearchForTopicAgain,
            this.menuNavigateGoToStartOfSelection
        });

        // Query entries are mostly bound to Alt plus one key, such as Alt+A or Alt+Z, and most of
        // them are tagged silent.
        this.menuQuery = CreateMenu("&Query");
        this.menuQueryAddress = CreateMenuItem("Address", "Alt+A", new EventHandler(menuItem_Click), "child silent");
        this.menuQueryBraces = CreateMenuItem("Braces", "Alt+Shift+OemCloseBrackets", new EventHandler(menuItem_Click), "child silent");
        this.menuQueryBlock = CreateMenuItem("Block", "Alt+B", new EventHandler(menuItem_Click), "child silent");
        this.menuQueryIndent = CreateMenuItem("Indentation", "Alt+I", new EventHandler(menuItem_Click), "child silent");
        this.menuQueryPath = CreateMenuItem("Path", "Alt+P", new EventHandler(menuItem_Click), "child silent");
        this.menuQueryTopic = CreateMenuItem("Topic", "Alt+T", new EventHandler(menuItem_Click), "child speak");
        this.menuQueryYield = CreateMenuItem("Yield", "Alt+Y", new EventHandler(menuItem_Click), "child speak");
        this.menuQueryStatus = CreateMenuItem("Status", "Alt+Z", new EventHandler(menuItem_Click), "child silent");
        // Compiler, and further down Clipboard and Time, carry frame tags in a menu where the
        // other entries carry child.
        this.menuQueryCompiler = CreateMenuItem("Compiler", "Alt+D0", new EventHandler(menuItem_Click), "frame silent");
        this.menuQuerySelected = CreateMenuItem("Selected", "Shift+Space", new EventHandler(menuItem_Click), "child silent");
        this.menuQueryChunk = CreateMenuItem("Chunk", "Shift+Back", new EventHandler(menuItem_Click), "child silent");
        this.menuQueryReadAll = CreateMenuItem("Read All", "Alt+F8", new EventHandler(menuItem_Click), "child speak");
        this.menuQueryWindowsOpen = CreateMenuItem("Windows Open", "Shift+F4", new EventHandler(menuItem_Click), "child speak");
        this.menuQueryClipboard = CreateMenuItem("Clipboard", "Alt+OemQuotes", new EventHandler(menuItem_Click), "frame silent");
        this.menuQueryTime = CreateMenuItem("Time", "Alt+OemSemicolon", new EventHandler(menuItem_Click), "frame silent");
        this.menuQueryStyles = CreateMenuItem("Styles", "Alt+OemQuestion", new EventHandler(menuItem_Click), "child silent");
        this.menuQueryFont = CreateMenuItem("Font", "Alt+OemMinus", new EventHandler(menuItem_Click), "child silent");
        this.menuQuery.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuQueryAddress,
            this.menuQueryBraces,
            this.menuQueryBlock,
            this.menuQueryIndent,
            this.menuQueryPath,
            this.menuQueryTopic,
            this.menuQueryYield,
            this.menuQueryStatus,
            this.menuQueryCompiler,
            this.menuQuerySelected,
            this.menuQueryChunk,
            this.menuQueryReadAll,
            this.menuQueryWindowsOpen,
            this.menuQueryClipboard,
            this.menuQueryTime,
            this.menuQueryStyles,
            this.menuQueryFont
        });

        // Misc is the largest menu. It covers options, speech, spelling, code formatting, items in
        // lists, snippets and external tools, and every entry is still routed through
        // menuItem_Click.
        this.menuMisc = CreateMenu("&Misc");
        this.menuMiscSetDefaultFont = CreateMenuItem("Set Default Font and Color ...", "Alt+Shift+Oemplus", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscConfigurationOptions = CreateMenuItem("Configuration Options ...", "Alt+Shift+C", new EventHandler(menuItem_Click), "frame silent");
        this.menuMiscManualOptions = CreateMenuItem("Manual Options", "Alt+Shift+M", new EventHandler(menuItem_Click), "frame silent");
        this.menuMiscResetConfiguration = CreateMenuItem("Reset Configuration", "Alt+Shift+D0", new EventHandler(menuItem_Click), "frame silent");
        this.menuMiscGoToFolder = CreateMenuItem("Go to Folder", "Control+D0", new EventHandler(menuItem_Click), "frame silent");
        this.menuMiscGoToSpecialFolder = CreateMenuItem("Go to Special Folder", "Control+Shift+D0", new EventHandler(menuItem_Click), "frame silent");
        this.menuMiscWordWrap = CreateMenuItem("&Word Wrap", "Control+W", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscUnwrap = CreateMenuItem("Unwrap", "Control+Shift+W", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscExtraSpeechToggle = CreateMenuItem("Extra Speech Toggle", "Control+Shift+X", new EventHandler(menuItem_Click), "frame silent");
        this.menuMiscExtraSpeechLog = CreateMenuItem("Extra Speech Log", "Alt+Shift+X", new EventHandler(menuItem_Click), "frame speak");
        this.menuMiscEnvironmentVariables = CreateMenuItem("&Environment Variables ...", "Control+E", new EventHandler(menuItem_Click), "frame speak");
        this.menuMiscSpellCheck = CreateMenuItem("Spell Check", "F7", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscThesaurus = CreateMenuItem("Thesaurus", "Shift+F7", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscLookupTerm = CreateMenuItem("Lookup Term", "Alt+F7", new EventHandler(menuItem_Click), "frame silent");
        this.menuMiscTranslateLanguage = CreateMenuItem("Translate Language", "Alt+Shift+F7", new EventHandler(menuItem_Click), "frame speak");
        this.menuMiscGuardDocument = CreateMenuItem("Guard Document", "Control+F7", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscNoGuard = CreateMenuItem("No Guard", "Control+Shift+F7", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscPyBrace = CreateMenuItem("PyBrace", "Alt+Shift+OemOpenBrackets", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscPyDent = CreateMenuItem("PyDent", "Alt+OemOpenBrackets", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscInferIndent = CreateMenuItem("Infer Indent", "Alt+OemCloseBrackets", new EventHandler(menuItem_Click), "child silent");
        this.menuMiscFormatCode = CreateMenuItem("Format Code", "Control+D4", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscRepeatLine = CreateMenuItem("Repeat Line", "Control+Y", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscSectionBreak = CreateMenuItem("Section Break", "Control+Enter", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscPathToClipboard = CreateMenuItem("Path to Clipboard", "Alt+Shift+P", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscPathList = CreateMenuItem("Path List", "Control+Shift+P", new EventHandler(menuItem_Click), "frame speak");
        this.menuMiscInsertTime = CreateMenuItem("Insert Time", "Alt+Shift+OemSemicolon", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscCalculateDate = CreateMenuItem("Calculate Date ...", "Control+Shift+OemSemicolon", new EventHandler(menuItem_Click), "child silent");
        this.menuMiscHTMLFormat = CreateMenuItem("HTML Format", "Control+H", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscTextConvert = CreateMenuItem("&Text Convert", "Control+T", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscTextCombine = CreateMenuItem("Text Combine", "Control+Shift+T", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscTextContents = CreateMenuItem("Text Contents", "Alt+Shift+T", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscYieldWithRegExp = CreateMenuItem("Yield with Regular Expression ...", "Control+Shift+Y", new EventHandler(menuItem_Click), "child silent");
        this.menuMiscExtractWithRegExp = CreateMenuItem("Extract with Regular Expression ...", "Control+Shift+E", new EventHandler(menuItem_Click), "child silent");
        this.menuMiscRunAtCursor = CreateMenuItem("Run at Cursor ...", "Shift+F5", new EventHandler(menuItem_Click), "child silent");
        this.menuMiscSpecialCharacter = CreateMenuItem("Special Character ...", "F2", new EventHandler(menuItem_Click), "child silent");
        this.menuMiscEvaluateExpression = CreateMenuItem("Evaluate Expression", "Control+Oemplus", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscReplaceTokens = CreateMenuItem("Replace Tokens", "Control+Shift+Oemplus", new EventHandler(menuItem_Click), "child silent");
        this.menuMiscTransformFiles = CreateMenuItem("Transform Files", "Alt+Oemplus", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscGoToEnvironment = CreateMenuItem("Go to Environment", "Control+Shift+G", new EventHandler(menuItem_Click), "frame speak");
        this.menuMiscCompile = CreateMenuItem("Compile", "Control+F5", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscPickCompiler = CreateMenuItem("Pick Compiler", "Control+Shift+F5", new EventHandler(menuItem_Click), "frame silent");
        this.menuMiscPromptCommand = CreateMenuItem("Prompt Command", "Alt+F5", new EventHandler(menuItem_Click), "child silent");
        this.menuMiscReviewOutput = CreateMenuItem("Review Output", "Alt+Shift+F5", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscSaveSnippet = CreateMenuItem("Save Snippet", "Alt+S", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscInvokeSnippet = CreateMenuItem("Invoke Snippet", "Alt+V", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscViewSnippet = CreateMenuItem("View Snippet", "Alt+Shift+V", new EventHandler(menuItem_Click), "frame speak");
        this.menuMiscKeepUniqueItems = CreateMenuItem("Keep Unique Items", "Alt+Shift+K", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscNumberItems = CreateMenuItem("Number Items ...", "Alt+Shift+N", new EventHandler(menuItem_Click), "child silent");
        this.menuMiscOrderItems = CreateMenuItem("Order Items", "Alt+Shift+O", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscReverseItems = CreateMenuItem("Reverse Items", "Alt+Shift+Z", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscListDifferentItems = CreateMenuItem("List Different Items", "Alt+Shift+L", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscQueryCommonItems = CreateMenuItem("Query Common Items", "Alt+Shift+Q", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscExplorerFolder = CreateMenuItem("Explorer Folder", "Alt+Oem5", new EventHandler(menuItem_Click), "frame speak");
        this.menuMiscCommandPrompt = CreateMenuItem("Command Prompt", "Control+Oem5", new EventHandler(menuItem_Click), "frame speak");
        this.menuMiscBurnToCD = CreateMenuItem("Burn to CD", "Alt+Shift+B", new EventHandler(menuItem_Click), "child speak");
        this.menuMiscWebDownload = CreateMenuItem("Web Download", "Alt+Shift+W", new EventHandler(menuItem_Click), "frame speak");
        this.menuMiscWebClientUtilities = CreateMenuItem("Web Client Utilities", "Alt+Shift+Space", new EventHandler(menuItem_Click), "frame speak");
        // As with the other menus, the drop-down shows Misc entries in this array's order.
        this.menuMisc.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuMiscSetDefaultFont,
            this.menuMiscConfigurationOptions,
            this.menuMiscManualOptions,
            this.menuMiscResetConfiguration,
            this.menuMiscGoToFolder,
            this.menuMiscGoToSpecialFolder,
            this.menuMiscWordWrap,
            this.menuMiscUnwrap,
            this.menuMiscExtraSpeechToggle,
            this.menuMiscExtraSpeechLog,
            this.menuMiscEnvironmentVariables,
            this.menuMiscSpellCheck,
            this.menuMiscThesaurus,
            this.menuMiscLookupTerm,
            this.menuMiscTranslateLanguage,
            this.menuMiscGuardDocument,
            this.menuMiscNoGuard,
            this.menuMiscPyBrace,
            this.menuMiscPyDent,
            this.menuMiscInferIndent,
            this.menuMiscFormatCode,
            this.menuMiscRepeatLine,
            this.menuMiscSectionBreak,
            this.menuMiscPathToClipboard,
            this.menuMiscPathList,
            this.menuMiscInsertTime,
            this.menuMiscCalculateDate,
            this.menuMiscHTMLFormat,
            this.menuMiscTextConvert,
            this.menuMiscTextCombine,
            this.menuMiscTextContents,
            this.menuMiscYieldWithRegExp,
            this.menuMiscExtractWithRegExp,
            this.menuMiscRunAtCursor,
            this.menuMiscSpecialCharacter,
            this.menuMiscEvaluateExpression,
            this.menuMiscReplaceTokens,
            this.menuMiscTransformFiles,
            this.menuMiscGoToEnvironment,
            this.menuMiscCompile,
            this.menuMiscPickCompiler,
            this.menuMiscPromptCommand,
            this.menuMiscReviewOutput,
            this.menuMiscSaveSnippet,
            this.menuMiscInvokeSnippet,
            this.menuMiscViewSnippet,
            this.menuMiscKeepUniqueItems,
            this.menuMiscNumberItems,
            this.menuMiscOrderItems,
            this.menuMiscReverseItems,
            this.menuMiscListDifferentItems,
            this.menuMiscQueryCommonItems,
            this.menuMiscExplorerFolder,
            this.menuMiscCommandPrompt,
            this.menuMiscBurnToCD,
            this.menuMiscWebDownload,
            this.menuMiscWebClientUtilities
        });

        // The Window commands move between and arrange the MDI children. This drop-down is also
        // assigned as MdiWindowListItem below, so WinForms adds one entry for each open child form
        // after these six items.
        this.menuWindow = CreateMenu("&Window");
        this.menuWindowNext = CreateMenuItem("Next Window", "Control+Tab", new EventHandler(menuItem_Click), "child speak");
        this.menuWindowPrior = CreateMenuItem("Prior Window", "Control+Shift+Tab", new EventHandler(menuItem_Click), "child speak");
        this.menuWindowArrangeIcons = CreateMenuItem("Arrange Icons", "Alt+F11", new EventHandler(menuItem_Click), "child speak");
        this.menuWindowCascade = CreateMenuItem("Cascade", "Control+F11", new EventHandler(menuItem_Click), "child speak");
        this.menuWindowTileHorizontal = CreateMenuItem("Tile Horizontal", "Alt+Shift+F11", new EventHandler(menuItem_Click), "child speak");
        this.menuWindowTileVertical = CreateMenuItem("Tile Vertical", "Control+Shift+F11", new EventHandler(menuItem_Click), "child speak");
        // This is another ToolStripMenuItem[] array, which is accepted through array covariance
        // just like the Delete menu's array.
        this.menuWindow.DropDownItems.AddRange(new ToolStripMenuItem[] {
            this.menuWindowNext,
            this.menuWindowPrior,
            this.menuWindowArrangeIcons,
            this.menuWindowCascade,
            this.menuWindowTileHorizontal,
            this.menuWindowTileVertical
        });

        // Help mixes entries tagged frame, which make up most of the menu, with the Context Menu
        // and SendTo Menu entries, which are tagged child.
        this.menuHelp = CreateMenu("&Help");
        this.menuHelpAbout = CreateMenuItem("&About ...", "Alt+F1", new EventHandler(menuItem_Click), "frame silent");
        this.menuHelpDocumentation = CreateMenuItem("Documentation", "F1", new EventHandler(menuItem_Click), "frame speak");
        this.menuHelpHistoryOfChanges = CreateMenuItem("History of Changes", "Shift+F1", new EventHandler(menuItem_Click), "frame speak");
        // This entry is tagged frame silent, and the constructor set the KeyDescriber field false
        // at its start.
        this.menuHelpKeyDescriber = CreateMenuItem("Key Describer", "Control+F1", new EventHandler(menuItem_Click), "frame silent");
        this.menuHelpHotKeySummary = CreateMenuItem("Hotkey Summary", "Alt+Shift+H", new EventHandler(menuItem_Click), "frame speak");
        this.menuHelpAlternateMenu = CreateMenuItem("Alternate Menu ...", "Alt+F10", new EventHandler(menuItem_Click), "frame silent");
        this.menuHelpContextMenu = CreateMenuItem("Context Menu ...", "Shift+F10", new EventHandler(menuItem_Click), "child silent");
        this.menuHelpSendToMenu = CreateMenuItem("SendTo Menu ...", "Control+F10", new EventHandler(menuItem_Click), "child silent");
        this.menuHelpElevateVersion = CreateMenuItem("Elevate Version", "F11", new EventHandler(menuItem_Click), "frame speak");
        // This array's order sets the order of the Help drop-down, which ends with Elevate Version
        // on F11.
        this.menuHelp.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuHelpAbout,
            this.menuHelpDocumentation,
            this.menuHelpHistoryOfChanges,
            this.menuHelpKeyDescriber,
            this.menuHelpHotKeySummary,
            this.menuHelpAlternateMenu,
            this.menuHelpContextMenu,
            this.menuHelpSendToMenu,
            this.menuHelpElevateVersion
        });

        // The eight top-level menus appear on the strip in this array's order, from File through
        // Help.
        this.menuMain.Items.AddRange(new ToolStripItem[] {
            this.menuFile,
            this.menuEdit,
            this.menuDelete,
            this.menuNavigate,
            this.menuQuery,
            this.menuMisc,
            this.menuWindow,
            this.menuHelp
        });

        // The status bar comes from CreateStatusBar and is added in the same AddRange as the menu
        // strip. Each control's position in Controls decides the docking order when controls are
        // docked.
        this.statusBar = CreateStatusBar();
        this.Controls.AddRange(new Control[] { this.statusBar, this.menuMain });

        // MainMenuStrip names the strip that WinForms uses to merge MDI child menus into the frame
        // and to receive keyboard activation of the menu.
        this.MainMenuStrip = this.menuMain;
        // Assigning MdiWindowListItem makes WinForms keep the Window drop-down's list of open
        // children up to date as child forms open, close and gain focus.
        this.menuMain.MdiWindowListItem = this.menuWindow;

        // The window starts at a fixed 600 by 600 size centred on the screen. The MaximizeWindow
        // option below can replace that size once the form is shown.
        this.Size = new Size(600, 600);
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "EdSharp";

        // This ends the suspension begun above. Because no argument is passed, any layout that was
        // held back is performed right away.
        this.ResumeLayout();

        // With KeyPreview set, the form receives key events before the focused control does,
        // including keys typed into an MDI child, so frame-level key handlers see them first.
        this.KeyPreview = true;

        // Trim and ToUpper make the test ignore case and surrounding spaces: " yes " becomes "YES"
        // and "y" becomes "Y", and both maximize, while values such as "true" or "1" do not. The
        // call passes "N" as its second argument.
        string doMax = App.ReadOption("MaximizeWindow", "N").Trim().ToUpper();
        if (doMax == "Y" || doMax == "YES")
        {
            // Maximizing waits for Shown, which fires after the form is first displayed. This
            // handler is attached before the title handler below, and event handlers run in the
            // order they were attached, so the window is maximized before ActivateTitle reads
            // Text. That lambda reads Text when it runs, not when it is attached.
            this.Shown += (o, e) =>
            {   // add event handler for this form.
                // Activate brings the form forward within the application. The handle is then
                // passed to SetForegroundWindow through the Win32 wrapper so it becomes the
                // foreground window. Handle already exists here because Shown fires after the
                // window is created.
                WindowState = FormWindowState.Maximized;
                Activate();
                Win32.SetForegroundWindow(this.Handle);
            };
        }

        // request window description after display:
        this.Shown += (o, e) => { Util.ActivateTitle(Text); };

        // switch current directory to the compiler's data directory:
        var dataDir = Directory.GetCurrentDirectory();
        // The current directory is captured first so it can be compared below. The ini file is
        // named from the value read for "Compiler" plus ".ini" and sits inside App.DataDir; for
        // example, a value of Python gives Python.ini in that folder.
        var iniFile = Path.Combine(App.DataDir, App.ReadData("Compiler", "Default") + ".ini");
        // This reads the Directory key from the Data section, with an empty string as the fourth
        // argument. An empty or null result fails Directory.Exists, so the working directory stays
        // as it was.
        var path = Ini.ReadValue(iniFile, "Data", "Directory", "");
        // The switch happens only when the folder exists and Util.Equiv does not treat it as
        // matching the directory captured earlier. Starting out already in that folder therefore
        // produces neither a message nor a change.
        if (Directory.Exists(path) && !Util.Equiv(dataDir, path))
        {
            // The message shows only the last path segment, so C:\Work\Data gives "Folder Data". A
            // path that ends in a separator gives an empty name, leaving just "Folder ".
            AddMessage("Folder " + Path.GetFileName(path));
            // SetCurrentDirectory changes the working directory for the whole process, so relative
            // paths used later anywhere in the program resolve against this folder.
            Directory.SetCurrentDirectory(path);
        }
    }
}
}
