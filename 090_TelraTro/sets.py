#!/usr/bin/env python3
"""Derives the C++ parser's set table (CreateSetArray, read by every StartOf(n)) from its
productions in src/CppParser/ParserCpp*.cs and Parser.Language.Local.cs, and writes it to
src/CppParser/ParserCpp.Sets.cs.

The parser is an LL(1) recursive-descent parser of the Coco kind: each method is a production,
and a production reads tokens through Get/Expect, tests the lookahead (la.Type == k, switch
cases, StartOf(n)) and calls other productions. The script reads each method into statements and
computes, by fixed point, FIRST and nullability of every production and FOLLOW of each one from
its calls. Then:
- set n of `if/while (StartOf(n)) BODY` is FIRST of BODY (what follows the statement where
  BODY begins with no token of its own);
- set n of a resynchronisation loop `while (!StartOf(n)) {SynErr(..); Get();}` is the tokens
  that may come next at that point (FIRST of what follows, FOLLOW of the production where that
  may read nothing), with EOF; so is the set n of `ExpectWeak(k, n)`, what may follow the weak
  separator k.
A set used at several places is the union of what each place gives. Token names are read from
src/CppScanner/Scanner.cs (CppScanner's constants) and src/CppParser/CppParserBase.cs (the
parser's _NAME constants). Run from the part's folder: python3 sets.py
"""
import glob
import os
import re
import sys

HERE = os.path.dirname(os.path.abspath(__file__))
SRC = os.path.join(HERE, 'src')
MAXT = 232


def read_constants():
	names = {'CppToken._EOF': 0, '_EOF': 0}
	for path, prefix in ((os.path.join(SRC, 'CppScanner', 'Scanner.cs'), 'CppScanner.'),
	                     (os.path.join(SRC, 'CppParser', 'CppParserBase.cs'), '')):
		text = open(path, encoding='utf-8').read()
		for decl in re.findall(r'const int ([^;]+);', text):
			for part in decl.split(','):
				m = re.match(r'\s*(\w+)\s*=\s*(\d+)\s*$', part)
				if m:
					names[prefix + m.group(1)] = int(m.group(2))
	return names


TOKEN_RE = re.compile(r'''
	(?P<ws>\s+)|(?P<comment>//[^\n]*|/\*.*?\*/)|(?P<str>@?"(?:[^"\\]|\\.)*"|'(?:[^'\\]|\\.)*')|
	(?P<num>\d+)|(?P<id>[A-Za-z_@][\w]*(?:\.[A-Za-z_]\w*)*)|(?P<op>==|!=|&&|\|\||<=|>=|\+\+|--|[^\s])''', re.X | re.S)


def tokenize(text):
	result = []
	for m in TOKEN_RE.finditer(text):
		kind = m.lastgroup
		if kind in ('ws', 'comment'):
			continue
		result.append(m.group(kind))
	return result


class Stmt:
	def __init__(self, kind, **kw):
		self.kind = kind
		self.__dict__.update(kw)


class Reader:
	def __init__(self, toks):
		self.toks = toks
		self.i = 0

	def peek(self, k=0):
		j = self.i + k
		return self.toks[j] if j < len(self.toks) else None

	def next(self):
		t = self.toks[self.i]
		self.i += 1
		return t

	def balanced(self, open_, close):
		"""Reads from an opening bracket to its match; returns the tokens inside."""
		assert self.next() == open_
		depth, out = 1, []
		while True:
			t = self.next()
			if t == open_:
				depth += 1
			elif t == close:
				depth -= 1
				if depth == 0:
					return out
			out.append(t)

	def block(self):
		stmts = []
		assert self.next() == '{'
		while self.peek() != '}':
			stmts.append(self.statement())
		self.next()
		return stmts

	def body(self):
		if self.peek() == '{':
			return self.block()
		return [self.statement()]

	def statement(self):
		t = self.peek()
		if t == '{':
			return Stmt('block', body=self.block())
		if t == 'if':
			self.next()
			cond = self.balanced('(', ')')
			then = self.body()
			other = None
			if self.peek() == 'else':
				self.next()
				other = self.body()
			return Stmt('if', cond=cond, then=then, other=other)
		if t == 'while':
			self.next()
			cond = self.balanced('(', ')')
			return Stmt('while', cond=cond, body=self.body())
		if t == 'for' or t == 'foreach':
			self.next()
			self.balanced('(', ')')
			return Stmt('loop', body=self.body())
		if t == 'do':
			self.next()
			body = self.body()
			self.next()
			cond = self.balanced('(', ')')
			self.next()
			return Stmt('do', cond=cond, body=body)
		if t == 'switch':
			self.next()
			subject = self.balanced('(', ')')
			self.next()
			cases = []
			while self.peek() != '}':
				labels = []
				while self.peek() in ('case', 'default'):
					if self.next() == 'case':
						label = []
						while self.peek() != ':':
							label.append(self.next())
						labels.append(label)
					else:
						labels.append('default')
					self.next()
				stmts = []
				while self.peek() not in ('case', 'default', '}'):
					stmts.append(self.statement())
				cases.append((labels, stmts))
			self.next()
			return Stmt('switch', subject=subject, cases=cases)
		if t == 'try':
			self.next()
			body = self.block()
			while self.peek() in ('catch', 'finally'):
				if self.next() == 'catch' and self.peek() == '(':
					self.balanced('(', ')')
				self.block()
			return Stmt('block', body=body)
		out = []
		depth = 0
		while True:
			x = self.next()
			if x in '({[':
				depth += 1
			elif x in ')}]':
				depth -= 1
			if x == ';' and depth == 0:
				break
			out.append(x)
		return Stmt('simple', toks=out)


def read_methods():
	methods = {}
	for path in sorted(glob.glob(os.path.join(SRC, 'CppParser', 'ParserCpp*.cs')) +
	                   [os.path.join(SRC, 'CppParser', 'Parser.Language.Local.cs')]):
		toks = tokenize(open(path, encoding='utf-8').read())
		i = 0
		while i < len(toks):
			# a method: [modifiers] void Name ( ... ) {
			if toks[i] == 'void' and i + 2 < len(toks) and toks[i + 2] == '(':
				name = toks[i + 1]
				r = Reader(toks)
				r.i = i + 2
				r.balanced('(', ')')
				if r.peek() == '{':
					methods[name] = r.block()
					i = r.i
					continue
			i += 1
	return methods


class Grammar:
	def __init__(self, methods, names):
		self.methods = methods
		self.names = names
		self.first = {m: set() for m in methods}
		self.nullable = {m: False for m in methods}
		self.follow = {m: set() for m in methods}
		self.sets = {}
		self.unknown = set()

	def token(self, name):
		name = name.replace('this.', '').replace('base.', '').replace('TelraTro.CppScanner.CppScanner.', 'CppScanner.')
		if name.isdigit():
			return int(name)
		if name in self.names:
			return self.names[name]
		raise KeyError(name)

	def cond_tokens(self, cond):
		"""The lookahead tokens a condition admits; None when it tests no token (a resolver)."""
		text = ' '.join(cond)
		if '!' in cond and re.search(r'!\s*\(?\s*(this\.|base\.)?StartOf', text):
			return None
		result = set()
		found = False
		for m in re.finditer(r'(?:this\.|base\.)?la\.Type\s*==\s*([\w.]+)', text):
			result.add(self.token(m.group(1)))
			found = True
		for m in re.finditer(r'(?:this\.|base\.)?StartOf\s*\(\s*(\d+)\s*\)', text):
			result |= self.sets.get(int(m.group(1)), set())
			found = True
		if re.search(r'\bIs\w+\s*\(|!=', text) and not re.search(r'la\.Type\s*==', text):
			return None
		return result if found else None

	def calls(self, stmt):
		"""The production a simple statement calls, 'get', ('expect', k), or None (new Name(...)
		builds an element of a production's name, it calls nothing)."""
		toks = [t.replace('this.', '').replace('base.', '') for t in stmt.toks]
		for j, t in enumerate(toks):
			if j + 1 < len(toks) and toks[j + 1] == '(':
				if t == 'Get':
					return 'get'
				if t == 'Expect':
					return ('expect', self.token(toks[j + 2]))
				if t in self.methods and (j == 0 or toks[j - 1] != 'new'):
					return t
		return None

	def seq_first(self, stmts, follow):
		"""FIRST of a statement list, and whether it may read nothing (then follow is added)."""
		result = set()
		for s in stmts:
			if s.kind == 'simple' and any(t.endswith('SynErr') for t in s.toks):
				return result, False  # an error alternative: it admits nothing
			f, n = self.stmt_first(s)
			result |= f
			if not n:
				return result, False
		return result | follow, True

	def stmt_first(self, s):
		if s.kind == 'simple':
			c = self.calls(s)
			if c is None:
				return set(), True
			if c == 'get':
				self.unknown.add(id(s))
				return set(), False
			if isinstance(c, tuple):
				return {c[1]}, False
			return set(self.first[c]), self.nullable[c]
		if s.kind == 'block':
			return self.seq_first(s.body, set())
		if s.kind == 'if':
			ct = self.cond_tokens(s.cond)
			f1, n1 = self.seq_first(s.then, set())
			if ct is None and self.is_semantic(s.cond):
				# a test of the parser's own state, written around a production: that production
				# is what the grammar has there
				if s.other is None:
					return f1, n1
				f2, n2 = self.seq_first(s.other, set())
				return f1 | f2, n1 or n2
			f = set(ct) if ct is not None else set()
			if ct is None or n1:
				f |= f1
			if s.other is None:
				return f, True
			f2, n2 = self.seq_first(s.other, set())
			return f | f2, n2 or (ct is not None and n1)
		if s.kind == 'while':
			if self.is_sync(s) or self.cond_tokens(s.cond) is None:
				return set(), True
			ct = self.cond_tokens(s.cond)
			return set(ct), True
		if s.kind == 'loop':
			return set(), True
		if s.kind == 'do':
			f, n = self.seq_first(s.body, set())
			return f, n
		if s.kind == 'switch':
			f = set()
			nullable = False
			for labels, stmts in s.cases:
				for label in labels:
					if label == 'default':
						body_first, body_null = self.seq_first(stmts, set())
						if not any(x.kind == 'simple' and 'SynErr' in x.toks for x in stmts):
							nullable = nullable or body_null
							f |= body_first
					else:
						f.add(self.token(''.join(label)))
			return f, nullable
		return set(), True

	def is_semantic(self, cond):
		text = ' '.join(cond)
		return not re.search(r'\bla\b|la\.|StartOf|\bIs\w*\s*\(|Peek', text)

	def is_sync(self, s):
		return s.kind == 'while' and re.search(r'!\s*\(?\s*\(?\s*(this\.|base\.)?StartOf', ' '.join(s.cond)) is not None

	def walk(self, stmts, follow, visit):
		"""Calls visit(stmt, what follows it) for each statement, nested ones included."""
		for i, s in enumerate(stmts):
			rest, rest_null = self.seq_first(stmts[i + 1:], set())
			after = rest | (follow if rest_null else set())
			visit(s, after)
			if s.kind == 'block':
				self.walk(s.body, after, visit)
			elif s.kind == 'if':
				self.walk(s.then, after, visit)
				if s.other is not None:
					self.walk(s.other, after, visit)
			elif s.kind in ('while', 'loop', 'do'):
				loop_first = set()
				if s.kind == 'while' and not self.is_sync(s):
					loop_first = self.cond_tokens(s.cond) or set()
				self.walk(s.body, after | loop_first, visit)
			elif s.kind == 'switch':
				for labels, body in s.cases:
					self.walk(body, after, visit)

	def solve(self):
		for _ in range(60):
			before = (repr(sorted((k, sorted(v)) for k, v in self.sets.items())),
			          repr(sorted((k, sorted(v)) for k, v in self.first.items())),
			          repr(sorted((k, sorted(v)) for k, v in self.follow.items())))
			for m, body in self.methods.items():
				f, n = self.seq_first(body, set())
				self.first[m] = f
				self.nullable[m] = n
			new_sets = {}
			new_follow = {m: set() for m in self.methods}
			new_follow['Parser'] = {0}

			for m, body in self.methods.items():
				def visit(s, after, m=m):
					if s.kind == 'simple':
						c = self.calls(s)
						if isinstance(c, str) and c in self.methods:
							new_follow[c] |= after
						text = ' '.join(s.toks)
						weak = re.search(r'ExpectWeak\s*\(\s*\w+\s*,\s*(\d+)\s*\)', text)
						if weak:
							new_sets.setdefault(int(weak.group(1)), set()).update(after | {0})
					if s.kind in ('if', 'while'):
						for n_ in re.findall(r'StartOf\s*\(\s*(\d+)\s*\)', ' '.join(s.cond)):
							n_ = int(n_)
							if self.is_sync(s):
								got = after | {0}
							else:
								body = s.then if s.kind == 'if' else s.body
								got, null = self.seq_first(body, set())
								if null and not got:
									got |= after
							new_sets.setdefault(n_, set()).update(got)
				self.walk(body, self.follow[m], visit)
			self.sets = new_sets
			self.follow = new_follow
			after = (repr(sorted((k, sorted(v)) for k, v in self.sets.items())),
			         repr(sorted((k, sorted(v)) for k, v in self.first.items())),
			         repr(sorted((k, sorted(v)) for k, v in self.follow.items())))
			if after == before:
				return
		raise SystemExit('no fixed point')


def write(sets):
	count = max(sets) + 1
	lines = []
	for n in range(count):
		row = sets.get(n, set())
		lines.append('\t\t\t\t{' + ','.join('T' if k in row else 'x' for k in range(MAXT + 2)) + '}')
	text = '''// Written by ../../sets.py from the productions of this parser; run it again after changing them.
namespace TelraTro.CppParser
{
	public partial class ParserCpp
	{
		const bool T = true;
		const bool x = false;

		/// <summary>
		/// Set n holds the tokens that StartOf(n) admits: those that may begin what it guards, or
		/// for a resynchronisation loop those that may come next there.
		/// </summary>
		bool[,] CreateSetArray()
		{
			bool[,] set = {
%s
			};
			return set;
		}
	}
}
''' % ',\n'.join(lines)
	open(os.path.join(SRC, 'CppParser', 'ParserCpp.Sets.cs'), 'w', encoding='utf-8', newline='\r\n').write(text)


def main():
	g = Grammar(read_methods(), read_constants())
	g.solve()
	used = set()
	for path in glob.glob(os.path.join(SRC, 'CppParser', '*.cs')):
		text = open(path, encoding='utf-8').read()
		used |= {int(n) for n in re.findall(r'StartOf\s*\(\s*(\d+)\s*\)', text)}
		used |= {int(n) for n in re.findall(r'ExpectWeak\s*\(\s*\w+\s*,\s*(\d+)\s*\)', text)}
	for n in sorted(used):
		if not g.sets.get(n):
			print('set %d: nothing derived' % n, file=sys.stderr)
	if '-v' in sys.argv:
		for n in sorted(g.sets):
			print(n, sorted(g.sets[n]))
	write(g.sets)


if __name__ == '__main__':
	main()
