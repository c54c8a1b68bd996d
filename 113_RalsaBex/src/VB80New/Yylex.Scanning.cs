/*
 * Implements a table-driven scanner. yylex walks a state machine over characters pulled from a
 * growable buffer and remembers the last accepting state it passed. When no transition exists, it
 * rewinds to that point, runs the accept method for that state, and returns its integer result as
 * the token code. yy_advance fills, compacts and grows the shared buffer, whose indices keep the
 * order start ≤ end ≤ index ≤ read. yy_mark_start and yy_mark_end move the match boundaries and
 * update the line, column and character counts. yytext and yylength read the text between those
 * boundaries, and yybegin picks the start state later yylex calls use.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.VB80New{
  internal partial class Yylex {
  /// <summary>
  /// Maps each lexical state, as set by yybegin, to the machine state where a fresh match begins.
  /// </summary>
  private static int[] yy_state_dtrans;
  /// <summary>
  /// Holds one value per machine state. Zero means the state does not accept, any other value marks
  /// it accepting, and bit 2 of that value asks yylex to trim a trailing line break from the match.
  /// </summary>
  private static int[] yy_acpt;
  /// <summary>
  /// Maps an input character to a column of yy_nxt, so characters that behave alike share one
  /// column.
  /// </summary>
  private static int[] yy_cmap;
  /// <summary>
  /// Maps a machine state to its row of yy_nxt, letting states with identical transitions share a
  /// row.
  /// </summary>
  private static int[] yy_rmap;
  /// <summary>
  /// Transition table indexed as [yy_rmap[state], yy_cmap[char]]; an entry of -1 means no
  /// transition, which ends the current match.
  /// </summary>
  private static int[,] yy_nxt;

  /// <summary>
  /// Each accept method is the action for the accepting state of the same number and returns the
  /// token code yylex hands back. A result equal to NULL makes yylex discard the match and keep
  /// scanning.
  /// </summary>
  private int Accept_2 () { return (1094);}
  private int Accept_3 () { return -1; }
  private int Accept_4 () { return (1);}
  private int Accept_5 () { return -1; }
  private int Accept_6 () { return (162);}
  private int Accept_7 () { return (152);}
  private int Accept_8 () { return (133);}
  private int Accept_9 () { return (135);}
  private int Accept_10 () { return (117);}
  private int Accept_11 () { return (116);}
  private int Accept_12 () { return (23);}
  private int Accept_13 () { return (34);}
  private int Accept_14 () { return (115);}
  private int Accept_15 () { return (120);}
  private int Accept_16 () { return (42);}
  private int Accept_17 () { return (113);}
  private int Accept_18 () { return (1099);}
  private int Accept_19 () { return (119);}
  private int Accept_20 () { return (121);}
  private int Accept_21 () { return (122);}
  private int Accept_22 () { return (73);}
  private int Accept_23 () { return (24);}
  private int Accept_24 () { return (27);}
  private int Accept_25 () { return (28);}
  private int Accept_26 () { return (74);}
  private int Accept_27 () { return (1059);}
  private int Accept_28 () { return (1062);}
  private int Accept_29 () { return (1083);}
  private int Accept_30 () { return (58);}
  private int Accept_31 () { return (62);}
  private int Accept_32 () { return (55);}
  private int Accept_33 () { return (33);}
  private int Accept_34 () { return (11);}
  private int Accept_35 () { return -1; }
  private int Accept_36 () { return (154);}
  private int Accept_37 () { return (134);}
  private int Accept_38 () { return (145);}
  private int Accept_39 () { return (143);}
  private int Accept_40 () { return (141);}
  private int Accept_41 () { return (1136);}
  private int Accept_42 () { return (1047);}
  private int Accept_43 () { return (140);}
  private int Accept_44 () { return (132);}
  private int Accept_45 () { return (142);}
  private int Accept_46 () { return (1100);}
  private int Accept_47 () { return (147);}
  /// <summary>
  /// Reports end of input as a token by returning YY_EOF itself.
  /// </summary>
  private int Accept_48 () { return (YY_EOF);}
  private int Accept_49 () { return (126);}
  private int Accept_50 () { return (139);}
  private int Accept_51 () { return (130);}
  private int Accept_52 () { return (127);}
  private int Accept_53 () { return (56);}
  private int Accept_54 () { return (1115);}
  private int Accept_55 () { return (1055);}
  private int Accept_56 () { return (68);}
  private int Accept_57 () { return (88);}
  private int Accept_58 () { return (1080);}
  private int Accept_59 () { return (99);}
  private int Accept_60 () { return (51);}
  private int Accept_61 () { return (1031);}
  private int Accept_62 () { return (1027);}
  private int Accept_63 () { return (1044);}
  private int Accept_64 () { return (53);}
  private int Accept_65 () { return (1092);}
  private int Accept_66 () { return (1004);}
  private int Accept_67 () { return (1048);}
  private int Accept_68 () { return (1114);}
  private int Accept_69 () { return (148);}
  private int Accept_70 () { return (149);}
  private int Accept_71 () { return (1137);}
  private int Accept_73 () { return (171);}
  private int Accept_74 () { return (173);}
  private int Accept_75 () { return (174);}
  private int Accept_76 () { return (169);}
  private int Accept_77 () { return (168);}
  private int Accept_78 () { return (167);}
  private int Accept_79 () { return (170);}
  private int Accept_80 () { return (18);}
  private int Accept_81 () { return (1011);}
  private int Accept_82 () { return (1054);}
  private int Accept_83 () { return (1079);}
  private int Accept_84 () { return (1078);}
  private int Accept_85 () { return (1119);}
  private int Accept_86 () { return (98);}
  private int Accept_87 () { return (1082);}
  private int Accept_88 () { return (41);}
  private int Accept_89 () { return (37);}
  private int Accept_90 () { return (1035);}
  private int Accept_91 () { return (1029);}
  private int Accept_92 () { return (1046);}
  private int Accept_93 () { return (1045);}
  private int Accept_94 () { return (54);}
  private int Accept_95 () { return (1006);}
  private int Accept_96 () { return (1008);}
  private int Accept_97 () { return (131);}
  private int Accept_98 () { return (1089);}
  private int Accept_99 () { return (1088);}
  private int Accept_100 () { return (38);}
  private int Accept_101 () { return (1108);}
  private int Accept_102 () { return (165);}
  private int Accept_103 () { return (25);}
  private int Accept_104 () { return (1024);}
  private int Accept_105 () { return (166);}
  private int Accept_106 () { return (22);}
  private int Accept_107 () { return (19);}
  private int Accept_108 () { return (1130);}
  private int Accept_109 () { return (1131);}
  private int Accept_110 () { return (163);}
  private int Accept_111 () { return (164);}
  private int Accept_112 () { return (97);}
  private int Accept_113 () { return (1109);}
  private int Accept_114 () { return (47);}
  private int Accept_115 () { return (1034);}
  private int Accept_116 () { return (1033);}
  private int Accept_117 () { return (44);}
  private int Accept_118 () { return (1071);}
  private int Accept_119 () { return (1003);}
  private int Accept_120 () { return (1085);}
  private int Accept_121 () { return (1111);}
  private int Accept_122 () { return (1138);}
  private int Accept_123 () { return (1009);}
  private int Accept_124 () { return (1010);}
  private int Accept_125 () { return (112);}
  private int Accept_126 () { return (1104);}
  private int Accept_127 () { return (39);}
  private int Accept_128 () { return (1128);}
  private int Accept_129 () { return (172);}
  private int Accept_130 () { return (1122);}
  private int Accept_131 () { return (1063);}
  private int Accept_132 () { return (1060);}
  private int Accept_133 () { return (1116);}
  private int Accept_134 () { return (92);}
  private int Accept_135 () { return (1074);}
  private int Accept_136 () { return (1076);}
  private int Accept_137 () { return (100);}
  private int Accept_138 () { return (1123);}
  private int Accept_139 () { return (1036);}
  private int Accept_140 () { return (1073);}
  private int Accept_141 () { return (84);}
  private int Accept_142 () { return (1112);}
  private int Accept_143 () { return (156);}
  private int Accept_144 () { return (1052);}
  private int Accept_145 () { return (78);}
  private int Accept_146 () { return (1118);}
  private int Accept_147 () { return (1105);}
  private int Accept_148 () { return (80);}
  private int Accept_149 () { return (1117);}
  private int Accept_150 () { return (1132);}
  private int Accept_151 () { return (1056);}
  private int Accept_152 () { return (1075);}
  private int Accept_153 () { return (1081);}
  private int Accept_154 () { return (1127);}
  private int Accept_155 () { return (1124);}
  private int Accept_156 () { return (108);}
  private int Accept_157 () { return (48);}
  private int Accept_158 () { return (1026);}
  private int Accept_159 () { return (30);}
  private int Accept_160 () { return (1038);}
  private int Accept_161 () { return (1005);}
  private int Accept_162 () { return (1084);}
  private int Accept_163 () { return (1030);}
  private int Accept_164 () { return (1053);}
  private int Accept_165 () { return (76);}
  private int Accept_166 () { return (157);}
  private int Accept_167 () { return (1040);}
  private int Accept_168 () { return (26);}
  private int Accept_169 () { return (1061);}
  private int Accept_170 () { return (4);}
  private int Accept_171 () { return (1058);}
  private int Accept_172 () { return (1042);}
  private int Accept_173 () { return (1037);}
  private int Accept_174 () { return (45);}
  private int Accept_175 () { return (32);}
  private int Accept_176 () { return (79);}
  private int Accept_177 () { return (1007);}
  private int Accept_178 () { return (1069);}
  private int Accept_179 () { return (1068);}
  private int Accept_180 () { return (1125);}
  private int Accept_181 () { return (1064);}
  private int Accept_182 () { return (1066);}
  private int Accept_183 () { return (1126);}
  private int Accept_184 () { return (67);}
  private int Accept_185 () { return (94);}
  private int Accept_186 () { return (60);}
  private int Accept_187 () { return (1002);}
  private int Accept_188 () { return (77);}
  private int Accept_189 () { return (1091);}
  private int Accept_190 () { return (1041);}
  private int Accept_191 () { return (1028);}
  private int Accept_192 () { return (1070);}
  private int Accept_193 () { return (1001);}
  private int Accept_194 () { return (1067);}
  private int Accept_195 () { return (1090);}
  private int Accept_196 () { return (40);}
  private int Accept_197 () { return (1065);}
  private int Accept_198 () { return (1050);}
  private int Accept_199 () { return (1051);}
  private int Accept_200 () { return (1072);}
  private int Accept_201 () { return (1057);}
  private int Accept_202 () { return (1106);}
  private int Accept_203 () { return (1107);}
  private int Accept_204 () { return -1; }
  private int Accept_211 () { return(8);}
  private int Accept_212 () { return(83);}
  /// <summary>
  /// Takes effect at the next match, because yylex only reads yy_lexical_state when it starts a
  /// fresh match.
  /// </summary>
  private void yybegin (int state) {
    yy_lexical_state = state;
  }
  
  /// <summary>
  /// Returns the next input character passed through yy_translate. It reads the reader only when
  /// the buffered characters are used up, and returns YY_EOF cast to char when the reader yields
  /// nothing.
  /// </summary>
  private char yy_advance ()
    {
    int         offset;
    int         sourcebase;
    int         dest;
    int         n;
    
    // Fast path: the character is already buffered.
    if (yy_buffer_index < yy_buffer_read) {
      char[] localBuffer = yy_buffer;
      int localIndex = (yy_buffer_index)++;
      return(yy_translate.translate(localBuffer[localIndex]));
    }
    
    //
    //     Blow away unused buffer if possible.
    //
    
    if (yy_buffer_start > 0) {
      for (sourcebase = yy_buffer_start, dest = 0; 
      sourcebase < yy_buffer_read; sourcebase++, dest++)    {
        yy_buffer[dest] = yy_buffer[sourcebase];
  }
      // Every index is shifted by the same amount. For example, start 100, end 110 and read 120
      // become start 0, end 10 and read 20.
      yy_buffer_end -= yy_buffer_start;
      yy_buffer_start = 0;
      yy_buffer_read = dest;
      yy_buffer_index = dest;
      n = yy_reader.Read(yy_buffer, yy_buffer_read, 
      yy_buffer.Length - yy_buffer_read);
      if (n <= 0) 
      return ((char) YY_EOF);
      yy_buffer_read += n;
    }
    
    //
    //     Expand buffer if possible.
    //

    while (yy_buffer_index >= yy_buffer_read) {
      // Once the buffer is full, its length doubles, for example from 512 to 1024, so a long match
      // is never cut off.
      if (yy_buffer_index >= yy_buffer.Length) {
        yy_buffer = yy_double(yy_buffer);
      }
      n = yy_reader.Read(yy_buffer, yy_buffer_read,
      yy_buffer.Length - yy_buffer_read);
      if (n <= 0) 
      return ((char) YY_EOF);
      yy_buffer_read += n;
    }
    char[] localBuffer1 = yy_buffer;
    int localIndex1 = (yy_buffer_index)++;
    return(yy_translate.translate(localBuffer1[localIndex1]));
  }                             
  /// <summary>
  /// Used for rules anchored at line end: a final '\n', then a '\r', is dropped from the match, so
  /// "\r\n", "\n" and "\r" are each removed whole.
  /// </summary>
  private void yy_move_end ()
  {
    if (yy_buffer_end > yy_buffer_start && '\n' == yy_buffer[yy_buffer_end-1]) 
    yy_buffer_end--;
    if (yy_buffer_end > yy_buffer_start && '\r' == yy_buffer[yy_buffer_end-1]) 
    yy_buffer_end--;
  }                             
  /// <summary>
  /// Starts a new match at the current index and first counts the line breaks in the text consumed
  /// since the previous start. A '\n' right after '\r' is not counted again, so "\r\n" adds one
  /// line.
  /// </summary>
  private void yy_mark_start ()
    {
    int i;
    for (i = yy_buffer_start; i < yy_buffer_index; i++) {
      if (yy_buffer[i] == '\n') {
        if (yy_last_was_cr) {
          yy_last_was_cr = false;
        }
        else {
          yyline++;
        }
        // Sets the column to a negative offset so that the addition after the loop leaves only the
        // characters after the newline. For example, with start 0, a newline at i 2 and index 5,
        // the column becomes -3 + 5 = 2.
        yycol = -i + yy_buffer_start - 1;
      }
      if (yy_buffer[i] == '\r') {
        yyline++;
        yycol = -i + yy_buffer_start - 1;
        yy_last_was_cr = true;
      }
      else {
        yy_last_was_cr = false;
      }
    }
    yycol = yycol + yy_buffer_index - yy_buffer_start;
    yychar = yychar + yy_buffer_index - yy_buffer_start;
    yy_buffer_start = yy_buffer_index;
  }
  
  /// <summary>
  /// Same counting as yy_mark_start, but for the end of the match, using its own flag and counters.
  /// This keeps the start and end positions independent.
  /// </summary>
  private void yy_mark_end ()
    {
    int i;
    for (i = yy_buffer_end; i < yy_buffer_index; i++) {
      if (yy_buffer[i] == '\n') {
        if (yy_lastend_was_cr) {
          yy_lastend_was_cr = false;
        }
        else {
          yyendline++;
        }
        yyendcol = -i + yy_buffer_end - 1;
      }
      if (yy_buffer[i] == '\r') {
        yyendline++;
        yyendcol = -i + yy_buffer_end - 1;
        yy_lastend_was_cr = true;
      }
      else {
        yy_lastend_was_cr = false;
      }
    }
    yyendcol = yyendcol + yy_buffer_index - yy_buffer_end;
    yyendchar = yyendchar + yy_buffer_index - yy_buffer_end;
    yy_buffer_end = yy_buffer_index;
  }

  /// <summary>
  /// Rewinds to the end of the last accepted match, giving up any characters read beyond it. It
  /// also records whether the next match begins at a line start, which yylex needs for
  /// start-of-line rules.
  /// </summary>
  private void yy_to_mark ()
  {
    yy_buffer_index = yy_buffer_end;
    yy_at_bol = yy_buffer_end > yy_buffer_start && 
      (yy_buffer[yy_buffer_end-1] == '\r' || 
      yy_buffer[yy_buffer_end-1] == '\n');
  }                             
  /// <summary>
  /// Builds a new string from the current match, so the buffer can later be compacted without
  /// changing it.
  /// </summary>
  internal string yytext ()
  {
    return (new string(yy_buffer, yy_buffer_start, yy_buffer_end - yy_buffer_start));
  }
  
  private int yylength ()
  {
    return (yy_buffer_end - yy_buffer_start);
  }                             
  /// <summary>
  /// Copies the old contents into a new array twice as long. The extra slots hold '\0' until Read
  /// fills them.
  /// </summary>
  private char[] yy_double (char[] buf)
    {
    int         i;
    char[]      newbuf;
    newbuf = new char[2*buf.Length];
    for (i = 0; i < buf.Length; i++) {
      newbuf[i] = buf[i];
    }
    return (newbuf);
  }

/// <summary>
/// Returns the next token code. It takes the longest match, and on ties the state the tables
/// favour, by scanning until no transition exists and then falling back to the last accepting state
/// seen.
/// </summary>
public int yylex ()
    {
    char yy_lookahead;
    // The starting value of yy_anchor is overwritten before it is read.
    int yy_anchor = 4;
    int yy_state = yy_state_dtrans[yy_lexical_state];
    int yy_next_state = -1;
    int yy_last_accept_state = -1;
    bool yy_initial = true;
    yy_mark_start();
    // The start state itself may accept, which allows a match of zero characters.
    int yy_this_accept = yy_acpt[yy_state];
    if (0 != yy_this_accept) {
      yy_last_accept_state = yy_state;
      yy_mark_end();
    }
    while (true) {
      if (yy_initial && yy_at_bol)  yy_lookahead = '\u0080'; 
      else                         yy_lookahead = yy_advance();
      yy_next_state = yy_nxt[yy_rmap[yy_state],yy_cmap[yy_lookahead]];
      // End of input before any character of a match has been taken ends scanning with NULL.
      if (YY_EOF == yy_lookahead && true == yy_initial) {
        return(NULL);}
      if (-1 != yy_next_state) {
        yy_state = yy_next_state;
        yy_initial = false;
        yy_this_accept = yy_acpt[yy_state];
        if (0 != yy_this_accept) {
          yy_last_accept_state = yy_state;
          yy_mark_end();
        }
      }
      else {
        // No state along the path accepted, so the input cannot be matched and is passed to
        // yy_error.
        if (-1 == yy_last_accept_state) {
          yy_error(2, true);
        }
        else {
          // The accepting state's value decides whether the trailing line break is trimmed before
          // the match is fixed.
          yy_anchor = yy_acpt[yy_last_accept_state];
          if (0 != (2 & yy_anchor)) {
            yy_move_end();
          }
          yy_to_mark();
          if (yy_last_accept_state < 0) { 
            if (yy_last_accept_state < 844){
            yy_error(0,false);
            }
          } else {
            // If the dispatch table has no entry for the state, or the action returns NULL, the
            // match is skipped and the loop restarts from the current lexical state's start state.
            AcceptMethod m = accept_dispatch[yy_last_accept_state] ;
            if (m != null) {
              int ret;
              ret = m();
              if (ret != NULL) return ret;
            }
          }
          // Resets everything for a fresh match, just as at entry, so skipped text is consumed
          // without returning a token.
          yy_initial = true;
          yy_state = yy_state_dtrans[yy_lexical_state];
          yy_next_state = -1;
          yy_last_accept_state = -1;
          yy_mark_start();
          yy_this_accept = yy_acpt[yy_state];
          if (0 != yy_this_accept) {
            yy_last_accept_state = yy_state;
            yy_mark_end();
          }
        }
      }
    }
  }

}
}
