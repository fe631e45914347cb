/*
 * Declares the MdiFrame's shared fields: state for the key describer and find mode, a
 * command-in-progress flag, the section-break text, and the form's controls. The controls are the
 * main menu strip, the status bar, the top-level menus and one ToolStripMenuItem field per menu
 * command. The Register*Commands methods of the Delete, Edit and File parts use those item fields
 * as keys in the commands table, binding each item to a lambda. The item fields hold the menu
 * items' references; the lambdas reach the active document and box at the moment each command
 * runs.
 */
using System.Windows.Forms;

namespace EdSharp
{
public partial class MdiFrame : Form
{
    // Key-describer state (Help, Key Describer), the find mode, and the command in progress.
    public string LastDescription, KeyString;
    public bool KeyDescriber, FindWithRegExp;
    public int KeyRepeat, KeyIndex;
    private bool bCommandComplete;
    // The text that starts a new section; option SectionBreak replaces it (form feed by default).
    public string SectionBreak = "\f";

    /// <summary>
    /// The main menu strip holds the top-level menus declared two lines below.
    /// </summary>
    private MenuStrip menuMain;
    private StatusStrip statusBar;
    /// <summary>
    /// There is one top-level menu per menu-strip heading. Each item field below is named "menu",
    /// then its heading, then its command, and that prefix, not the row it sits in, tells which
    /// menu an item belongs to.
    /// </summary>
    private ToolStripMenuItem menuFile, menuEdit, menuDelete, menuNavigate, menuQuery, menuMisc, menuWindow, menuHelp;
    /// <summary>
    /// The File items start here; RegisterFileCommands binds every one of them.
    /// </summary>
    private ToolStripMenuItem menuFileNew, menuFileNewFromClipboard, menuFileOpen, menuFileOpenOtherFormat, menuFileOpenAgain, menuFileRecent;
    private ToolStripMenuItem menuFileSetFavorite, menuFileClearFavorite, menuFileListFavorites, menuFileFind, menuFileSave, menuFileSaveAs;
    private ToolStripMenuItem menuFileSaveCopy, menuFileExport, menuFileRename, menuFileProperties, menuFileMailBody, menuFileMailAttach;
    private ToolStripMenuItem menuFilePrint, menuFileRun, menuFileCurrentWindows, menuFileClose, menuFileCloseAllButCurrentWindow, menuFileExit;
    /// <summary>
    /// The Edit items run through menuEditSetSelectionFont on the row that begins the Delete items.
    /// </summary>
    private ToolStripMenuItem menuEditSelectAll, menuEditUnselectAll, menuEditCopy, menuEditCopyAppend, menuEditCopyRichText, menuEditCut;
    private ToolStripMenuItem menuEditCutAppend, menuEditPaste, menuEditPasteFile, menuEditUndo, menuEditRedo, menuEditStartSelection;
    private ToolStripMenuItem menuEditCompleteSelection, menuEditReselect, menuEditCopyAll, menuEditSelectChunk, menuEditAppendFromClipboard, menuEditQuote;
    private ToolStripMenuItem menuEditUnquote, menuEditUpperCase, menuEditLowerCase, menuEditProperCase, menuEditSwapCase, menuEditYieldEncoding;
    private ToolStripMenuItem menuEditJoinLines, menuEditHardLineBreak, menuEditEnterNewLine, menuEditIndentNewLine, menuEditIndentNewLinePrior, menuEditIndent;
    private ToolStripMenuItem menuEditOutdent, menuEditAlign, menuEditIndentMode, menuEditJustify, menuEditStyle, menuEditBaseline;
    /// <summary>
    /// The Delete items start after menuEditSetSelectionFont and run to menuDeleteTrimBlanks;
    /// RegisterDeleteCommands binds them.
    /// </summary>
    private ToolStripMenuItem menuEditSetSelectionFont, menuDeleteReplaceRegular, menuDeleteReplaceWithRegExp, menuDeleteHardLine, menuDeleteParagraph, menuDeleteLine;
    private ToolStripMenuItem menuDeleteRight, menuDeleteLeft, menuDeleteDown, menuDeleteUp, menuDeleteFile, menuDeleteTrimBlanks;
    /// <summary>
    /// The Navigate items include the RegExp find pair, next to the FindWithRegExp flag above.
    /// </summary>
    private ToolStripMenuItem menuNavigateForwardFind, menuNavigateReverseFind, menuNavigateForwardFindWithRegExp, menuNavigateReverseFindWithRegExp, menuNavigateForwardFindAtCursor, menuNavigateReverseFindAtCursor;
    private ToolStripMenuItem menuNavigateForwardFindAgain, menuNavigateReverseFindAgain, menuNavigateJumpToLine, menuNavigateJumpToLineAgain, menuNavigateGoToPercent, menuNavigateGoToPercentAgain;
    private ToolStripMenuItem menuNavigateGoToPart, menuNavigateSetBookmark, menuNavigateClearBookmark, menuNavigateGoToBookmark, menuNavigateHomeCharacter, menuNavigateEndCharacter;
    private ToolStripMenuItem menuNavigateStartTag, menuNavigateEndTag, menuNavigateNextJustify, menuNavigatePriorJustify, menuNavigateNextStyle, menuNavigatePriorStyle;
    private ToolStripMenuItem menuNavigateNextBaseline, menuNavigatePriorBaseline, menuNavigateNextFont, menuNavigatePriorFont, menuNavigateRightBrace, menuNavigateLeftBrace;
    private ToolStripMenuItem menuNavigateNextBlock, menuNavigatePriorBlock, menuNavigateNextIndent, menuNavigatePriorIndent, menuNavigateNextChunk, menuNavigatePriorChunk;
    private ToolStripMenuItem menuNavigateNextSentence, menuNavigatePriorSentence, menuNavigateNextParagraph, menuNavigatePriorParagraph, menuNavigateNextPart, menuNavigatePriorPart;
    private ToolStripMenuItem menuNavigateNextSection, menuNavigatePriorSection, menuNavigateGoToSection, menuNavigateGoToContents, menuNavigateSearchForTopic, menuNavigateSearchForTopicAgain;
    /// <summary>
    /// The Query items start after menuNavigateGoToStartOfSelection.
    /// </summary>
    private ToolStripMenuItem menuNavigateGoToStartOfSelection, menuQueryAddress, menuQueryBraces, menuQueryBlock, menuQueryIndent, menuQueryPath;
    private ToolStripMenuItem menuQueryTopic, menuQueryYield, menuQueryStatus, menuQueryCompiler, menuQuerySelected, menuQueryChunk;
    private ToolStripMenuItem menuQueryReadAll, menuQueryWindowsOpen, menuQueryClipboard, menuQueryTime, menuQueryStyles, menuQueryFont;
    /// <summary>
    /// The Misc items run to menuMiscWebClientUtilities.
    /// </summary>
    private ToolStripMenuItem menuMiscSetDefaultFont, menuMiscConfigurationOptions, menuMiscManualOptions, menuMiscResetConfiguration, menuMiscGoToFolder, menuMiscGoToSpecialFolder;
    private ToolStripMenuItem menuMiscWordWrap, menuMiscUnwrap, menuMiscExtraSpeechToggle, menuMiscExtraSpeechLog, menuMiscEnvironmentVariables, menuMiscSpellCheck;
    private ToolStripMenuItem menuMiscThesaurus, menuMiscLookupTerm, menuMiscTranslateLanguage, menuMiscGuardDocument, menuMiscNoGuard, menuMiscPyBrace;
    private ToolStripMenuItem menuMiscPyDent, menuMiscInferIndent, menuMiscFormatCode, menuMiscRepeatLine, menuMiscSectionBreak, menuMiscPathToClipboard;
    private ToolStripMenuItem menuMiscPathList, menuMiscInsertTime, menuMiscCalculateDate, menuMiscHTMLFormat, menuMiscTextConvert, menuMiscTextCombine;
    private ToolStripMenuItem menuMiscTextContents, menuMiscYieldWithRegExp, menuMiscExtractWithRegExp, menuMiscRunAtCursor, menuMiscSpecialCharacter, menuMiscEvaluateExpression;
    private ToolStripMenuItem menuMiscReplaceTokens, menuMiscTransformFiles, menuMiscGoToEnvironment, menuMiscCompile, menuMiscPickCompiler, menuMiscPromptCommand;
    private ToolStripMenuItem menuMiscReviewOutput, menuMiscSaveSnippet, menuMiscInvokeSnippet, menuMiscViewSnippet, menuMiscKeepUniqueItems, menuMiscNumberItems;
    private ToolStripMenuItem menuMiscOrderItems, menuMiscReverseItems, menuMiscListDifferentItems, menuMiscQueryCommonItems, menuMiscExplorerFolder, menuMiscCommandPrompt;
    /// <summary>
    /// The Window items start after the Misc ones and include Cascade and the two tile commands.
    /// </summary>
    private ToolStripMenuItem menuMiscBurnToCD, menuMiscWebDownload, menuMiscWebClientUtilities, menuWindowNext, menuWindowPrior, menuWindowArrangeIcons;
    private ToolStripMenuItem menuWindowCascade, menuWindowTileHorizontal, menuWindowTileVertical, menuHelpAbout, menuHelpDocumentation, menuHelpHistoryOfChanges;
    /// <summary>
    /// This row finishes the Help items begun on the row above.
    /// </summary>
    private ToolStripMenuItem menuHelpKeyDescriber, menuHelpHotKeySummary, menuHelpAlternateMenu, menuHelpContextMenu, menuHelpSendToMenu, menuHelpElevateVersion;
}
}
